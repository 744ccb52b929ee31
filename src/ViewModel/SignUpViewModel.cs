/*
 * Collects a new user's sign-up data and photos into a User, checks it and posts it. TakePicture
 * and PickPicture get an image from the camera or the gallery and read it into a byte array. They
 * store it in two places: a bindable preview property and the matching User field, picked by slot
 * number 0 to 3. GuardarCommand runs a chain of field and schedule checks against User and
 * IsAnyPhotoPicked, stopping at the first failure with a localized alert. Only when every check
 * passes does it call Guardar, which posts User through SignUpModel and, on success, stores the
 * e-mail in Settings and broadcasts "RegistroCompletado".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvoTec.Entities;
using VelvoTec.Models;
using VelvoTec.Resources;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using VelvoTec.ViewModel;
using System.Resources;
using System.Globalization;
using Plugin.Multilingual;
using System.Reflection;
using VelvoTec.Helpers;

namespace VelvoTec.ViewModel
{
    class SignUpViewModel : HomieViewModelBase
    {
        /// <summary>
        /// Holds everything Guardar posts. The picture methods write photo bytes into it, and
        /// GuardarCommand validates its fields.
        /// </summary>
        private User _user;
        public User User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
                RaisePropertyChanged("User");
            }
        }

        private ImageSource _fotoPerfil;
        public ImageSource FotoPerfil
        {
            get
            {
                return _fotoPerfil;
            }
            set
            {
                _fotoPerfil = value;
                RaisePropertyChanged("FotoPerfil");
            }
        }

        /// <summary>
        /// Starts with an empty User so bindings and the picture methods can write fields at once.
        /// IsAnyPhotoPicked starts false, so the command refuses a sign-up until a work photo is
        /// set.
        /// </summary>
        public SignUpViewModel()
        {
            User = new User();
            IsAnyPhotoPicked = false;
        }

        private ImageSource _trabajoFoto1;
        public ImageSource TrabajoFoto1
        {
            get
            {
                return _trabajoFoto1;
            }
            set
            {
                _trabajoFoto1 = value;
                RaisePropertyChanged("TrabajoFoto1");
            }
        }

        private ImageSource _trabajoFoto2;
        public ImageSource TrabajoFoto2
        {
            get
            {
                return _trabajoFoto2;
            }
            set
            {
                _trabajoFoto2 = value;
                RaisePropertyChanged("TrabajoFoto2");
            }
        }

        private ImageSource _trabajoFoto3;
        public ImageSource TrabajoFoto3
        {
            get
            {
                return _trabajoFoto3;
            }
            set
            {
                _trabajoFoto3 = value;
                RaisePropertyChanged("TrabajoFoto3");
            }
        }

        /// <summary>
        /// Set true only by slots 1 to 3, the work photos; the profile photo in slot 0 never sets
        /// it. Nothing in this class sets it back to false, so replacing a picture keeps it true.
        /// </summary>
        private bool _isAnyPhotoPicked;
        public bool IsAnyPhotoPicked
        {
            get
            {
                return _isAnyPhotoPicked;
            }
            set
            {
                _isAnyPhotoPicked = value;
                RaisePropertyChanged("IsAnyPhotoPicked");
            }
        }

        /// <summary>
        /// Slot rule: foto 0 opens the front camera and fills the profile photo, while 1, 2 and 3
        /// open the rear camera and fill the work photos. Any other number still takes a photo, but
        /// the switch below assigns it nowhere.
        /// </summary>
        public async Task TakePicture(int foto)
        {
            // Alert texts come from the AppResources table in the assembly holding
            // TranslateExtension. They are looked up in the culture CrossMultilingual reports, so
            // messages follow the language chosen in the app.
            ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",
                typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
            // Initialize must finish before the availability flags below are read.
            await CrossMedia.Current.Initialize();

            // Both a camera and photo-taking support are required; otherwise the user gets an
            // alert and no preview or User field changes.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                    resmgr.GetString("CamaraNoDisponible", ci),
                    resmgr.GetString("Ok", ci));
                return;
            }

            // The shot is kept out of the device album and taken small at quality 90.
            var mediaOptions = new StoreCameraMediaOptions()
            {
                SaveToAlbum = false,
                DefaultCamera = foto == 0? CameraDevice.Front: CameraDevice.Rear,
                CompressionQuality = 90,
                PhotoSize = PhotoSize.Small
            };

            var file = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

            // A null file means the camera was closed without a photo; previews and User stay as
            // they were.
            if (file == null) return;

            byte[] fileBytes;
            using (var memoryStream = new MemoryStream())
            {
                int tryCount = 0;
                using (var fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                fileBytes = memoryStream.ToArray();
                // Retries cover a stream that yields no bytes at first. While the array is empty,
                // each pass reads again and then waits one second, so up to ten rereads span about
                // ten seconds. Once bytes arrive, the remaining passes only count up. If all ten
                // stay empty, the empty array is still stored below.
                while (tryCount < 10)
                {
                    if (fileBytes.Count() == 0)
                    {
                        using (var fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                        fileBytes = memoryStream.ToArray();
                        await Task.Delay(1000);
                    }
                    tryCount++;
                }
            }
            // The factory returns a new stream over the same bytes on every call, so the preview
            // outlives the disposed memoryStream and can be loaded again.
            var image = ImageSource.FromStream(() => new MemoryStream(fileBytes));

            // Preview and User bytes are set together, so what the page shows matches what Guardar
            // uploads. For example, foto 2 sets TrabajoFoto2, User.FotoTrabajo2 and
            // IsAnyPhotoPicked.
            switch (foto)
            {
                case 0:
                    FotoPerfil = image;
                    User.FotoPerfil = fileBytes;
                    break;
                case 1:
                    TrabajoFoto1 = image;
                    User.FotoTrabajo1 = fileBytes;
                    IsAnyPhotoPicked = true;
                    break;
                case 2:
                    TrabajoFoto2 = image;
                    User.FotoTrabajo2 = fileBytes;
                    IsAnyPhotoPicked = true;
                    break;
                case 3:
                    TrabajoFoto3 = image;
                    User.FotoTrabajo3 = fileBytes;
                    IsAnyPhotoPicked = true;
                    break;
            }
        }

        /// <summary>
        /// Same slot numbering and storing as TakePicture, but the image comes from the gallery.
        /// Only pick support is checked, and the slot has no effect on which source opens.
        /// </summary>
        public async Task PickPicture(int foto)
        {
            ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",
                typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                    resmgr.GetString("ErrorAccesoFotos", ci),
                    resmgr.GetString("Ok", ci));
                return;
            }

            // Picked images are scaled to medium and compressed to quality 30, unlike camera
            // shots, which are small at quality 90.
            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 30
            });

            // Null means the picker was dismissed without a choice.
            if (file == null) return;

            byte[] fileBytes;
            using (var memoryStream = new MemoryStream())
            {
                int tryCount = 0;
                using (var fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                fileBytes = memoryStream.ToArray();
                // Same empty-stream retry as in TakePicture: up to ten rereads, each followed by a
                // one-second wait.
                while (tryCount < 10)
                {
                    if (fileBytes.Count() == 0)
                    {
                        using (var fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                        fileBytes = memoryStream.ToArray();
                        await Task.Delay(1000);
                    }
                    tryCount++;
                }
            }
            var image = ImageSource.FromStream(() => new MemoryStream(fileBytes));

            switch (foto)
            {
                case 0:
                    FotoPerfil = image;
                    User.FotoPerfil = fileBytes;
                    break;
                case 1:
                    TrabajoFoto1 = image;
                    User.FotoTrabajo1 = fileBytes;
                    IsAnyPhotoPicked = true;
                    break;
                case 2:
                    TrabajoFoto2 = image;
                    User.FotoTrabajo2 = fileBytes;
                    IsAnyPhotoPicked = true;
                    break;
                case 3:
                    TrabajoFoto3 = image;
                    User.FotoTrabajo3 = fileBytes;
                    IsAnyPhotoPicked = true;
                    break;
            }
        }

        private bool _close;
        public bool Close
        {
            get
            {
                return _close;
            }
            set
            {
                _close = value;
                RaisePropertyChanged("Close");
            }
        }

        /// <summary>
        /// Posts User without checking it, so it depends on GuardarCommand's checks having run
        /// first. IsLoading stays true from before the post until the result alert is dismissed,
        /// because both DisplayAlert calls are awaited.
        /// </summary>
        public async Task Guardar()
        {
            ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",
                typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            IsLoading = true;
            SignUpModel model = new SignUpModel();
            // On error, the returned ErrorDescription is shown as is, not a resource string.
            RootObject<long> result = await model.PostAsync(User);

            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                    result.ErrorDescription, resmgr.GetString("Ok", ci));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("RegistroExitoso", ci),
                    resmgr.GetString("CorreoPasos", ci), resmgr.GetString("Ok", ci));
                // The e-mail is kept in Settings.User. The "RegistroCompletado" message, sent with
                // the current App as sender, lets whatever subscribes to it react to the finished
                // sign-up.
                Settings.User = User.Correo;
                MessagingCenter.Send<App>((App)Xamarin.Forms.Application.Current, "RegistroCompletado");
            }
            IsLoading = false;
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand. Checks run in a fixed order, and
        /// the first failing one shows its own localized message and returns, so the user sees one
        /// problem at a time. The order is: work photo, then Correo, Nombres, ApellidoPaterno,
        /// NumeroTelefonico, Descripcion, Banco and Clabe. Null and empty strings both fail.
        /// </summary>
        public RelayCommand GuardarCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResourceManager resmgr = new ResourceManager("VelvoTec.Resources.AppResources",
                    typeof(TranslateExtension).GetTypeInfo().Assembly);
                    CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

                    if(IsAnyPhotoPicked == false)
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorImagenTrabajo", ci), resmgr.GetString("Ok", ci));
                        return;
                    }

                    if(string.IsNullOrEmpty(User.Correo))
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorCorreoVacio", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    if(string.IsNullOrEmpty(User.Nombres))
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorNombreVacio", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    if (string.IsNullOrEmpty(User.ApellidoPaterno))
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorApellidoPatVacio", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    if (string.IsNullOrEmpty(User.NumeroTelefonico))
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorTelefonoVacio", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    if (string.IsNullOrEmpty(User.Descripcion))
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorDescripcionVacia", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    if (string.IsNullOrEmpty(User.Banco))
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorBanco", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    if (string.IsNullOrEmpty(User.Clabe))
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorClabeVacia", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    // At least one of the seven day flags must be set; with all of them false the
                    // sign-up is refused before any hours are compared.
                    if(User.LunesDisponible == false && User.MartesDisponible == false && User.MiercolesDisponible == false &&
                        User.JuevesDisponible == false && User.ViernesDisponible == false && User.SabadoDisponible == false &&
                        User.DomingoDisponible == false)
                    {
                        await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                        resmgr.GetString("ErrorDiasSeleccionados", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    // For each available day, the end time must be strictly after the start, so
                    // equal times fail (start 9:00, end 9:00), and so does an overnight span such
                    // as 22:00 to 02:00. Monday compares HoraFinTrabajo with HoraInicioTrabajo,
                    // while the other days use their day-named fields. Days that are not available
                    // are not compared.
                    if(User.LunesDisponible)
                    {
                        if(User.HoraFinTrabajo <= User.HoraInicioTrabajo)
                        {
                            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                            resmgr.GetString("ErrorHorarioLunes", ci), resmgr.GetString("Ok", ci));
                            return;
                        }
                    }
                    if (User.MartesDisponible)
                    {
                        if (User.HoraFinMartes <= User.HoraInicioMartes)
                        {
                            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                            resmgr.GetString("ErrorHorarioMartes", ci), resmgr.GetString("Ok", ci));
                            return;
                        }
                    }
                    if (User.MiercolesDisponible)
                    {
                        if (User.HoraFinMiercoles <= User.HoraInicioMiercoles)
                        {
                            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                            resmgr.GetString("ErrorHorarioMiercoles", ci), resmgr.GetString("Ok", ci));
                            return;
                        }
                    }
                    if (User.JuevesDisponible)
                    {
                        if (User.HoraFinJueves <= User.HoraInicioJueves)
                        {
                            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                            resmgr.GetString("ErrorHorarioJueves", ci), resmgr.GetString("Ok", ci));
                            return;
                        }
                    }
                    if (User.ViernesDisponible)
                    {
                        if (User.HoraFinViernes <= User.HoraInicioViernes)
                        {
                            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                            resmgr.GetString("ErrorHorarioViernes", ci), resmgr.GetString("Ok", ci));
                            return;
                        }
                    }
                    if (User.SabadoDisponible)
                    {
                        if (User.HoraFinSabado <= User.HoraInicioSabado)
                        {
                            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                            resmgr.GetString("ErrorHorarioSabado", ci), resmgr.GetString("Ok", ci));
                            return;
                        }
                    }
                    if (User.DomingoDisponible)
                    {
                        if (User.HoraFinDomingo <= User.HoraInicioDomingo)
                        {
                            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci),
                            resmgr.GetString("ErrorHorarioDomingo", ci), resmgr.GetString("Ok", ci));
                            return;
                        }
                    }
                    // Reached only when every check above has passed.
                    await Guardar();
                });
            }
        }
    }
}
