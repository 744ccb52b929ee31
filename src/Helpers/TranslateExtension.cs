using System;
using System.Reflection;
using System.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoTec.Helpers
{
    /// <summary>
    /// Looks up Text in the app's resources in the culture the app shows; a missing key shows the
    /// key itself. It needs no service provider, so code calls ProvideValue(null) too.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private static readonly ResourceManager ResMgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";
            return ResMgr.GetString(Text, CrossMultilingual.Current.CurrentCultureInfo) ?? Text;
        }
    }
}
