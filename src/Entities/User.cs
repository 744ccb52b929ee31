/*
 * Sent whole as the JSON body of sign-up, where Json.NET writes the photo byte arrays as base64
 * text, and read back from sign-in, which fills Token.
 */
using System;

namespace VelvoTec.Entities
{
    /// <summary>
    /// The service provider: what sign-up sends, and what sign-in answers with its Token.
    /// </summary>
    public class User
    {
        public long IdProveedor { get; set; }
        /// <summary>
        /// Filled by the sign-in answer; LoginModel copies it into Settings.Token, which ModelBase
        /// sends on later calls.
        /// </summary>
        public string Token { get; set; }
        public string Correo { get; set; }
        public string Nombres { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string NumeroTelefonico { get; set; }
        public string Descripcion { get; set; }
        public string Banco { get; set; }
        public string Clabe { get; set; }
        /// <summary>
        /// Photos are raw image bytes; a null array is written as JSON null.
        /// </summary>
        public byte[] FotoPerfil { get; set; }
        public byte[] FotoTrabajo1 { get; set; }
        public byte[] FotoTrabajo2 { get; set; }
        public byte[] FotoTrabajo3 { get; set; }
        /// <summary>
        /// One flag per weekday for whether the provider works that day.
        /// </summary>
        public bool LunesDisponible { get; set; }
        public bool MartesDisponible { get; set; }
        public bool MiercolesDisponible { get; set; }
        public bool JuevesDisponible { get; set; }
        public bool ViernesDisponible { get; set; }
        public bool SabadoDisponible { get; set; }
        public bool DomingoDisponible { get; set; }
        /// <summary>
        /// Working hours come in start and end pairs: one pair named Trabajo, then one pair for
        /// each day from Martes to Domingo; TimeSpan holds the time of day.
        /// </summary>
        public TimeSpan HoraInicioTrabajo { get; set; }
        public TimeSpan HoraFinTrabajo { get; set; }
        public TimeSpan HoraInicioMartes { get; set; }
        public TimeSpan HoraFinMartes { get; set; }
        public TimeSpan HoraInicioMiercoles { get; set; }
        public TimeSpan HoraFinMiercoles { get; set; }
        public TimeSpan HoraInicioJueves { get; set; }
        public TimeSpan HoraFinJueves { get; set; }
        public TimeSpan HoraInicioViernes { get; set; }
        public TimeSpan HoraFinViernes { get; set; }
        public TimeSpan HoraInicioSabado { get; set; }
        public TimeSpan HoraFinSabado { get; set; }
        public TimeSpan HoraInicioDomingo { get; set; }
        public TimeSpan HoraFinDomingo { get; set; }
    }
}
