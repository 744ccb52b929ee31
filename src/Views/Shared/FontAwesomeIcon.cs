using Xamarin.Forms;

namespace VelvoTec.Views.Shared
{
    /// <summary>
    /// A label that shows one glyph of the icon font.
    /// </summary>
    public class FontAwesomeIcon : Label
    {
        public FontAwesomeIcon()
        {
            SetDynamicResource(FontFamilyProperty, "IconsFontFamily");
        }
    }

    /// <summary>
    /// Glyphs of the icon font.
    /// </summary>
    public static class Icon
    {
        public const string FAChevronRight = "\uf054";
        public const string FACircle = "\uf111";
        public const string FAWrench = "\uf0ad";
        public const string FABriefcase = "\uf0b1";
        public const string FACamera = "\uf030";
        public const string FAKey = "\uf084";
        public const string FAInfoCircle = "\uf05a";
        public const string FASignOut = "\uf08b";
    }
}
