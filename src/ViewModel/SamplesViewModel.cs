using System;
using System.Collections.Generic;
using VelvoTec.Helpers;
using VelvoTec.Views;
using VelvoTec.Views.Shared;

namespace VelvoTec.ViewModel
{
    /// <summary>
    /// An entry of the profile menu and the page it opens.
    /// </summary>
    public class Sample
    {
        public Sample(string name, string icon, Type pageType)
        {
            Name = name;
            Icon = icon;
            PageType = pageType;
        }

        public string Name { get; }
        public string Icon { get; }
        public Type PageType { get; }
    }

    /// <summary>
    /// A group of the profile menu; its header carries the urgent orders switch.
    /// </summary>
    public class SampleGroup : List<Sample>
    {
        public string Name { get; set; }
        public bool PedidosUrgentes { get; set; }
    }

    /// <summary>
    /// The profile menu: change password, about and sign out.
    /// </summary>
    public class SamplesViewModel : HomieViewModelBase
    {
        public List<SampleGroup> SamplesGroupedByCategory { get; }

        public SamplesViewModel()
        {
            var perfil = new SampleGroup { Name = Translate("Perfil"), PedidosUrgentes = Settings.PedidosUrgentes };
            perfil.Add(new Sample(Translate("CambiarPasword"), Icon.FAKey, typeof(ChangePasswordPage)));
            perfil.Add(new Sample("Acerca de", Icon.FAInfoCircle, typeof(AboutPage)));
            perfil.Add(new Sample(Translate("CerrarSesion"), Icon.FASignOut, typeof(CerrarSesionPage)));
            SamplesGroupedByCategory = new List<SampleGroup> { perfil };
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
