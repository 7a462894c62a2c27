/*
 * Adapts the static ValidationEngine to the IRuleSet and ICredentialResolver interfaces by passing
 * each call straight through, keeping no state of its own.
 */
namespace App.RemoteConnections
{
    class ValidationForwarder : IRuleSet, ICredentialResolver
    {
        public ValidationForwarder()
        {
        }

        public string Description
        {
            // Fetched anew on every read rather than cached.
            get { return LocalizedStrings.GetString(558075); }
        }

        public bool IsValid(ValidationRequest request)
        {
            return ValidationEngine.IsValid(request);
        }

        public bool IsKnownName(string name)
        {
            return ValidationEngine.IsKnownName(name);
        }

        public bool IsAllowed(ValidationRequest request)
        {
            return ValidationEngine.IsAllowed(request);
        }
    }
}
