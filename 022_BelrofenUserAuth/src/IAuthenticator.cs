/*
 * Defines how credentials are checked and the signed-in user's details are returned.
 */
using Belrofen.Model;

namespace Belrofen.UserAuth;

public interface IAuthenticator
{
    AuthenticatedUser Authenticate(string username, string password, string userdomain = null);
}
