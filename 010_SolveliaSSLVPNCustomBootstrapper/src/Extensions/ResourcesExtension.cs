/*
 * XAML markup extension that turns Key into text through Utils.LanguageProvider.GetString. A null
 * or empty key, or any exception from the lookup, yields an empty string, so the page still loads.
 */
using System.Windows.Markup;

namespace Solvelia.SSLVPN.CustomBootstrapper.Extensions {
    [MarkupExtensionReturnType(typeof(string))]
    internal class ResourcesExtension : MarkupExtension {
        public string Key { get; set; } = null!;

        public ResourcesExtension() { }

        public ResourcesExtension(string key) {
            Key = key;
        }

		public override object ProvideValue(IServiceProvider serviceProvider) {
            if(string.IsNullOrEmpty(Key))
                return string.Empty;

            try {
                return Utils.LanguageProvider.GetString(Key);
            }
            catch (Exception) {
                return string.Empty;
            }
        }
    }
}
