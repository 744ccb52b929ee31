namespace VelvoTec.Models
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using VelvoTec.Entities;
	using VelvoTec.Entities.Parameters;
	using VelvoTec.Helpers;

	public class LoginModel
	{
		const string ApiControllerName = "LoginApi";

		/// <summary>
		/// Signs in; on success the session token and the credentials are kept in Settings.
		/// </summary>
		public async Task<RootObject<User>> AutenticarUsuarioAsync(string login, string password)
		{
			ModelBase<User> modelBase = new ModelBase<User>(ApiControllerName);
			var data = new LoginParameters { Usuario = login, Password = password };

			var result = await modelBase.PostAsync(data, new Dictionary<string, object>());
			if (!result.Error)
			{
				Settings.Token = result.Result.Token;
				Settings.User = login;
				Settings.Password = password;
			}
			return result;
		}

		/// <summary>
		/// Ends the session on this device, so the next start does not sign in by itself.
		/// </summary>
		public Task LogOutAsync()
		{
			Settings.Confirmado = false;
			Settings.Token = "";
			Settings.Password = "";
			return Task.CompletedTask;
		}
	}
}
