// Stand-in for the EmailValidation package (not served here): EmailValidator.Validate checks an address
// against the common RFC 5321/5322 shape (a dot-atom local part of at most 64 characters, '@', then a host
// name of at least two labels), ASCII only; null throws ArgumentNullException as its callers expect.
using System;
using System.Linq;

namespace EmailValidation
{
    public static class EmailValidator
    {
        const string AtomCharacters = "!#$%&'*+-/=?^_`{|}~";

        public static bool Validate(string email)
        {
            if (email == null)
                throw new ArgumentNullException(nameof(email));

            var at = email.LastIndexOf('@');
            if (at <= 0 || at > 64)
                return false;
            var local = email.Substring(0, at).Split('.');
            var domain = email.Substring(at + 1);
            var labels = domain.Split('.');
            return local.All(atom => atom.Length > 0 && atom.All(c => IsAscii(c) && (char.IsLetterOrDigit(c) || AtomCharacters.IndexOf(c) >= 0)))
                && domain.Length <= 255 && labels.Length >= 2
                && labels.All(label => label.Length > 0 && label.Length <= 63 && label[0] != '-' && label[label.Length - 1] != '-'
                    && label.All(c => IsAscii(c) && (char.IsLetterOrDigit(c) || c == '-')));
        }

        static bool IsAscii(char c) => c < 128;
    }
}
