/*
 * Contract for an authentication scheme, named by Method and run by Authenticate.
 */
namespace Daldevel.AMT
{
    public interface IAuthenticator
    {
        string Method { get; }

        bool Authenticate();
    }
}
