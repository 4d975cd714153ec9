using System;
using System.Windows;

namespace SSDWidget
{
    /// <summary>
    /// Puts the string dictionary of the saved culture (ja-JP Japanese, anything else English) in
    /// the application's resources, in place of the one there.
    /// </summary>
    public class CulturesHelper
    {
        public CulturesHelper()
        {
            string file = "Resources/StringResource.xaml";
            if (Properties.Settings.Default.DefaultCulture.ToString() == "ja-JP")
            {
                file = "Resources/StringResource.ja-JP.xaml";
            }

            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("pack://application:,,,/" + file, UriKind.Absolute);

            ResourceDictionary resources = Application.Current.Resources;
            for (int i = resources.MergedDictionaries.Count - 1; i >= 0; i--)
            {
                if (resources.MergedDictionaries[i].Source != null && resources.MergedDictionaries[i].Source.OriginalString.Contains("StringResource"))
                {
                    resources.MergedDictionaries.RemoveAt(i);
                }
            }
            resources.MergedDictionaries.Add(dictionary);
        }
    }
}
