using Belrofen.Common.Credentials;
using Belrofen.Model;


namespace Belrofen.Reserva.WebAPI.Services
{
    interface IApiUserRepository
    {
        /// <summary>
        /// Checks a username and password pair and returns the matching credentials.
        /// </summary>
        UserHashCredentials ValidateCredentials(string username, string password);

        /// <summary>
        /// Looks up credentials by subject id rather than by username.
        /// </summary>
        UserHashCredentials FindBySubjectId(string subjectId);

        UserHashCredentials FindByUsername(string username);

        /// <summary>
        /// Fetch the user details for a given username
        /// </summary>
        User GetUserDetails(string username);
    } 
}  
