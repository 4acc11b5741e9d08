/*
 * Defines two EventArgs types that each carry an Action<bool> callback for a mandatory-picture
 * request; the facing-location variant also carries a CollectableFacingViewModel.
 */
using System;
using Microsoft.Maui.Controls;
using mikonboard.shared.xapps;
using Microsoft.AppCenter.Analytics;
using Autofac;
using ZenbeFen; 
using ZenbeFen.Services;
using Page = Microsoft.Maui.Controls.Page;
using Colors = Microsoft.Maui.Graphics.Colors;


namespace Cenovka.ViewModels
{
	public class TakeMandatoryPictureForFacingLocationRequestedEventArgs : EventArgs
	{
		/// <summary>
		/// Stores both arguments as given, with no null checks, so a handler may receive a null
		/// callback or a null view model.
		/// </summary>
		public TakeMandatoryPictureForFacingLocationRequestedEventArgs(Action<bool> pictureWasTakenCallback, CollectableFacingViewModel collectableFacingViewModel)
		{
			PictureWasTakenCallback = pictureWasTakenCallback;
			CollectableFacingViewModel = collectableFacingViewModel;
		}

		public Action<bool> PictureWasTakenCallback { get; set; }
		public CollectableFacingViewModel CollectableFacingViewModel { get; set; }
	}

	public class TakeMandatoryPictureRequestedEventArgs : EventArgs
	{
		public TakeMandatoryPictureRequestedEventArgs(Action<bool> pictureWasTakenCallback)
		{
			PictureWasTakenCallback = pictureWasTakenCallback;
		}

		public Action<bool> PictureWasTakenCallback { get; set; }
	}
}
