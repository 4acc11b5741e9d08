/*
 * Android application class: the runtime creates it through the handle constructor, and
 * CreateMauiApp hands off to MauiProgram, which builds the MAUI app together with the
 * Autofac-based service provider factory.
 */
using System;
using System.Net.Http;

using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.Runtime;
using AndroidX.Core.Content;
using Autofac;
using Autofac.Core;
using AutoMapper;
using Cenovka.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using mikonboard.shared.logic;
using mikonboard.shared.xapps;
using mikonboard.shared.xapps.support;
using mikonboard.shared.xapps.views;
using XApp.Database;

namespace ZenbeFen
{
    [Android.App.Application]
    public class MainApplication : Microsoft.Maui.MauiApplication
    {
        /// <summary>
        /// .NET for Android needs this constructor to wrap the native object.
        /// </summary>
        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }
        protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => ZenbeFen.MauiProgram.CreateMauiApp();
    }
}
