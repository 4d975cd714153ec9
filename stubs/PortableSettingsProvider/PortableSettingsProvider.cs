// Small working replacement for Bluegrams.Application.PortableSettingsProvider, which no package
// registry serves. It holds only the members that SSDWidget calls: the settings it is applied to
// load from and save to an XML file of the name SettingsFileName, beside the program. A value that
// the file does not hold takes the setting's default.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml.Linq;

namespace Bluegrams.Application
{
    public class PortableSettingsProvider : SettingsProvider
    {
        public static string SettingsFileName { get; set; } = "portable.config";

        public override string ApplicationName { get; set; } = AppDomain.CurrentDomain.FriendlyName;

        public override string Name
        {
            get { return "PortableSettingsProvider"; }
        }

        private static string SettingsPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName); }
        }

        public static void ApplyProvider(params ApplicationSettingsBase[] settingsList)
        {
            foreach (ApplicationSettingsBase settings in settingsList)
            {
                PortableSettingsProvider provider = new PortableSettingsProvider();
                provider.Initialize(provider.Name, new NameValueCollection());
                settings.Providers.Add(provider);
                foreach (SettingsProperty property in settings.Properties)
                {
                    property.Provider = provider;
                }
                settings.Reload();
            }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            XElement root = Load();
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                XElement stored = root.Element(property.Name);
                if (stored != null)
                {
                    value.SerializedValue = stored.Value;
                }
                value.IsDirty = false;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            XElement root = Load();
            foreach (SettingsPropertyValue value in collection)
            {
                root.SetElementValue(value.Name, value.SerializedValue == null ? "" : value.SerializedValue.ToString());
            }
            root.Save(SettingsPath);
        }

        private static XElement Load()
        {
            if (File.Exists(SettingsPath))
            {
                return XElement.Load(SettingsPath);
            }
            return new XElement("settings");
        }
    }
}
