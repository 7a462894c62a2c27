using System;

namespace App.RemoteConnections
{
    // Only ValidationForwarder, which nothing calls, uses these: they have no behaviour here.
    class ValidationRequest
    {
    }

    static class ValidationEngine
    {
        public static bool IsValid(ValidationRequest request)
        {
            throw new NotImplementedException();
        }

        public static bool IsKnownName(string name)
        {
            throw new NotImplementedException();
        }

        public static bool IsAllowed(ValidationRequest request)
        {
            throw new NotImplementedException();
        }
    }
}
