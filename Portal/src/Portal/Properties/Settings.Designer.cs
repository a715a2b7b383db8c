using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Portal.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance;

		public static Settings Default
		{
			get
			{
				return Portal.Properties.Settings.defaultInstance;
			}
		}

		public Settings()
		{
		}

		static Settings()
		{
			Portal.Properties.Settings.defaultInstance = (Settings)SettingsBase.Synchronized(new Portal.Properties.Settings());
		}

		[DebuggerNonUserCode, ApplicationScopedSetting, DefaultSettingValue("http://docs.example/DocAttachedService/WebAttached.asmx"), SpecialSetting(SpecialSetting.WebServiceUrl)]
		public string Portal_DocAttachedService_WebAttached
		{
			get
			{
				return (string)this[e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9468)];
			}
		}
	}
}
