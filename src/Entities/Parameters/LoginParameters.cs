namespace VelvoTec.Entities.Parameters
{
    /// <summary>
    /// Body of the sign-in request.
    /// </summary>
    public class LoginParameters
    {
        public string Usuario { get; set; }
        public string Password { get; set; }
    }
}
