using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace DalveTro.Shell.Properties
{
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
  internal sealed class Settings : ApplicationSettingsBase
  {
    private static Settings defaultInstance = (Settings) SettingsBase.Synchronized(new Settings());

    public static Settings Default
    {
      get
      {
        return Settings.defaultInstance;
      }
    }

    [DebuggerNonUserCode]
    [UserScopedSetting]
    public DateTime FirstCrashTimeInPeriod
    {
      get
      {
        return (DateTime) this[nameof (FirstCrashTimeInPeriod)];
      }
      set
      {
        this[nameof (FirstCrashTimeInPeriod)] = (object) value;
      }
    }

    [DefaultSettingValue("0")]
    [UserScopedSetting]
    [DebuggerNonUserCode]
    public int CrashesInPeriod
    {
      get
      {
        return (int) this[nameof (CrashesInPeriod)];
      }
      set
      {
        this[nameof (CrashesInPeriod)] = (object) value;
      }
    }

    [DebuggerNonUserCode]
    [ApplicationScopedSetting]
    [DefaultSettingValue("3")]
    public int MaxCrashesAllowInPeriod
    {
      get
      {
        return (int) this[nameof (MaxCrashesAllowInPeriod)];
      }
    }

    [DefaultSettingValue("60")]
    [ApplicationScopedSetting]
    [DebuggerNonUserCode]
    public int PeriodBeforeDisableCrashAutoRestart
    {
      get
      {
        return (int) this[nameof (PeriodBeforeDisableCrashAutoRestart)];
      }
    }

    [DebuggerNonUserCode]
    [DefaultSettingValue("5000")]
    [ApplicationScopedSetting]
    public int RestartDelayInterval
    {
      get
      {
        return (int) this[nameof (RestartDelayInterval)];
      }
    }
  }
}
