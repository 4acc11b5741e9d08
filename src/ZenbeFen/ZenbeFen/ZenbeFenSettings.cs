/*
 * Defines the settings contracts and a base class that stores AssociatedCenovkaCluster as a string
 * and EnableAutomaticProjectAssignment as a bool in Plugin.Settings, keyed by property name. The
 * getters take a typed default from DefaultValues, else null or false. The two upload group sizes
 * are fixed at 500 and are not persisted. The settings store is reached through a replaceable
 * static getter.
 */
using System;
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using mikonboard.shared.xapps;

namespace ZenbeFen;


public interface IZenbeFenSettings : IAppSettingsBase
{
    string AssociatedCenovkaCluster { get; set; }
    bool EnableAutomaticProjectAssignment { get; }
    int SkippedTaskUploadGroupSize { get; }
    int CompletedTaskUploadGroupSize { get; }
}

/// <summary>
/// Gives write access to EnableAutomaticProjectAssignment, which IZenbeFenSettings exposes only for
/// reading.
/// </summary>
public interface IZenbeFenSettingsSetter : IAppSettingsBase
{
    string AssociatedCenovkaCluster { get; set; }
    bool EnableAutomaticProjectAssignment { get; set; }
}


public abstract class ZenbeFenSettings : AppSettingsBase, IZenbeFenSettings, IZenbeFenSettingsSetter
{
    public const string CN_DefaultResourceClientId = "cenovkaXApp2";
    protected ZenbeFenSettings()
    {
    }

    public string AssociatedCenovkaCluster
    {
        get => GetValueOrDefaultStringInternal(nameof(AssociatedCenovkaCluster)); 
        set => SetStringValueInternal(value, nameof(AssociatedCenovkaCluster));
    }

    public bool EnableAutomaticProjectAssignment
    {
        get => GetValueOrDefaultBoolInternal(nameof(EnableAutomaticProjectAssignment));
        set => SetBoolValueInternal(value, nameof(EnableAutomaticProjectAssignment));
    }
    public int SkippedTaskUploadGroupSize { get; } = 500;
    public int CompletedTaskUploadGroupSize { get; } = 500;

    /// <summary>
    /// Protected and static, so a subclass can replace the store for all instances, and
    /// CrossSettings calls it on every access.
    /// </summary>
    protected static Func<ISettings> CrossSettingGetter = () => Plugin.Settings.CrossSettings.Current;
    private static ISettings CrossSettings => CrossSettingGetter();
    protected override string GetValueOrDefaultStringInternal(string settingsName)
    {
        // A default applies only when its type matches. For example, a bool stored under a string
        // setting's name is ignored, and null is used.
        if (DefaultValues.TryGetValue(settingsName, out var @default) && @default is string d)
        {
            return CrossSettings.GetValueOrDefault(settingsName, d);
        }
        else
        {
            return CrossSettings.GetValueOrDefault(settingsName, null);
        }
    }

    protected override void SetStringValueInternal(string value, string settingsName)
    {
        CrossSettings.AddOrUpdateValue(settingsName, value);
    }

    protected override bool GetValueOrDefaultBoolInternal(string settingsName)
    {
        if (DefaultValues.TryGetValue(settingsName, out var @default) && @default is bool d)
        {
            return CrossSettings.GetValueOrDefault(settingsName, d);
        }
        else
        {
            return CrossSettings.GetValueOrDefault(settingsName, false);
        }
    }

    protected override void SetBoolValueInternal(bool value, string settingsName)
    {
        CrossSettings.AddOrUpdateValue(settingsName, value);
    }
}
