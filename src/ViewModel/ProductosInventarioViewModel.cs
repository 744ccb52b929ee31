/*
 * Loads warehouses, searches the inventory products of the selected warehouse, opens one product,
 * and posts a product with a quantity against the service id given at construction. Warehouses are
 * requested once, when the view model is created; BuscarProductos then needs AlmacenSelected to be
 * set, since it reads its IdAlmacen. BuscarProducto and AsignarACotizacion report success to the
 * view by raising change notifications named "AbrirProducto" and "CerrarProducto", which match no
 * property here. Every failure shows the server's error text in an alert whose title and button
 * come from the app resources in the current culture.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Helpers;
using VelvoTec.Models;
using Plugin.Multilingual;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelvoTec.ViewModel
{


    public class ProductosInventarioViewModel : HomieViewModelBase
    {
        /// <summary>
        /// Resource lookup and culture for the localized alert strings, both captured once in the
        /// constructor.
        /// </summary>
        private ResourceManager resmgr;
        private CultureInfo ci;
        List<Almacen> _almacenes;
        ObservableCollection<ProductoInventario> _productos;
        Almacen _almacenSelected;
        ProductoInventario _producto;
        /// <summary>
        /// Service id from the constructor, sent with every AsignarACotizacion post.
        /// </summary>
        long idServicio;
        public List<Almacen> Almacenes
        {
            get { return _almacenes; }
            set
            {
                _almacenes = value;
                RaisePropertyChanged("Almacenes");
            }
        }
        public ObservableCollection<ProductoInventario> Productos
        {
            get { return _productos; }
            set
            {
                _productos = value;
                RaisePropertyChanged("Productos");
            }
        }
        public Almacen AlmacenSelected
        {
            get { return _almacenSelected; }
            set
            {
                _almacenSelected = value;
                RaisePropertyChanged("AlmacenSelected");
            }
        }
        public ProductoInventario Producto
        {
            get { return _producto; }
            set
            {
                _producto = value;
                RaisePropertyChanged("Producto");
            }
        }

        public ProductosInventarioViewModel(long idServicio)
        {
            this.idServicio = idServicio;
            Productos = new ObservableCollection<ProductoInventario>();
            Almacenes = new List<Almacen>();
            resmgr = new ResourceManager("VelvoTec.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);

            ci = CrossMultilingual.Current.CurrentCultureInfo;

            // Started without awaiting, so the constructor returns before the warehouses arrive;
            // the list fills in later on the UI thread.
            BuscarAlmacenes();

        }
        public async Task BuscarAlmacenes()
        {
            IsLoading = true;

            InventarioProductoModel model = new InventarioProductoModel();

            var result = await model.GetAsync();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), result.ErrorDescription, resmgr.GetString("Ok", ci));
                }
                else
                {
                    // Items are added to the existing List, which raises no change events, so
                    // Almacenes is announced by hand after the loop.
                    foreach (var item in result.Result)
                    {
                        Almacenes.Add(item);
                    }
                    RaisePropertyChanged("Almacenes");
                }
                IsLoading = false;
            });

        }
        public async Task BuscarProductos(string busqueda)
        {
            IsLoading = true;

            // A new empty collection replaces the old results before the request, so the bound
            // list clears while the search runs.
            Productos = new ObservableCollection<ProductoInventario>();
            InventarioProductoModel model = new InventarioProductoModel();

            // AlmacenSelected must be set before this call.
            var result = await model.GetAsync(AlmacenSelected.IdAlmacen, busqueda);

        
                if (result.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), result.ErrorDescription, resmgr.GetString("Ok", ci));
                }
                else
                {
                    foreach (var item in result.Result)
                    {
                        Productos.Add(item);
                    }


                }
            IsLoading = false;
          

        }
        public async Task BuscarProducto(long idProductoInventario)
        {
            IsLoading = true;
            InventarioProductoModel model = new InventarioProductoModel();

            var res = await model.GetAsync(idProductoInventario);

            if (res.Error)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), res.ErrorDescription, resmgr.GetString("Ok", ci));
            }
            else
            {
                Producto = res.Result;
                // No property has this name; a view listening to PropertyChanged can use it to
                // open the product now held in Producto.
                RaisePropertyChanged("AbrirProducto");
            }

            IsLoading = false;
        }
        public async Task AsignarACotizacion(long idProductoInventario, decimal cantidad)
        {
            IsLoading = true;
            InventarioProductoModel model = new InventarioProductoModel();

            var result = await model.PostAsync(idProductoInventario, idServicio, cantidad);

            if (result.Error)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), result.ErrorDescription, resmgr.GetString("Ok", ci));
            }
            else
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci), resmgr.GetString("ProductoAgregado", ci), resmgr.GetString("Ok", ci));
                // Raised only after the user dismisses the success alert, as a signal to close the
                // product view.
                RaisePropertyChanged("CerrarProducto");
            }

            IsLoading = false;


        }
    }
}
