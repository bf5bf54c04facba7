// Stand-in for the EmailValidation package (not served here): EmailValidator.Validate checks an address
// against the RFC 5321/5322 shape (dot-atom or quoted local part of at most 64 characters, '@', then a
// host name of at least two labels or an address literal in brackets), ASCII only; null throws
// ArgumentNullException as its callers expect.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace EmailValidation
{
    public static class EmailValidator
    {
        const string AtomCharacters = "!#$%&'*+-/=?^_`{|}~";

        public static bool Validate(string email)
        {
            if (email == null)
                throw new ArgumentNullException(nameof(email));

            var at = LocalPartEnd(email);
            if (at <= 0 || at > 64 || at >= email.Length || email[at] != '@')
                return false;
            return IsDomain(email.Substring(at + 1));
        }

        // Returns the index just past the local part, or -1 if it is not a dot-atom or quoted string.
        static int LocalPartEnd(string email)
        {
            int i = 0;
            if (email.Length > 0 && email[0] == '"')
            {
                for (i = 1; i < email.Length; i++)
                {
                    var c = email[i];
                    if (c == '"')
                        return i + 1;
                    if (c == '\\')
                        i++;
                    else if (c < 32 || c > 126)
                        return -1;
                }
                return -1;
            }

            bool atomStart = true;
            for (; i < email.Length && email[i] != '@'; i++)
            {
                var c = email[i];
                if (c == '.')
                {
                    if (atomStart)
                        return -1;
                    atomStart = true;
                }
                else if (IsAtom(c))
                    atomStart = false;
                else
                    return -1;
            }
            return atomStart ? -1 : i;
        }

        static bool IsAtom(char c) =>
            c < 128 && (char.IsLetterOrDigit(c) || AtomCharacters.IndexOf(c) >= 0);

        static bool IsDomain(string domain)
        {
            if (domain.StartsWith("[") && domain.EndsWith("]"))
            {
                var literal = domain.Substring(1, domain.Length - 2);
                if (literal.StartsWith("IPv6:", StringComparison.OrdinalIgnoreCase))
                    return IPAddress.TryParse(literal.Substring(5), out var v6) && v6.AddressFamily == AddressFamily.InterNetworkV6;
                return literal.Split('.').Length == 4
                    && IPAddress.TryParse(literal, out var v4) && v4.AddressFamily == AddressFamily.InterNetwork;
            }

            if (domain.Length == 0 || domain.Length > 255)
                return false;
            var labels = domain.Split('.');
            return labels.Length >= 2 && labels.All(IsLabel);
        }

        static bool IsLabel(string label) =>
            label.Length > 0 && label.Length <= 63
            && label[0] != '-' && label[label.Length - 1] != '-'
            && label.All(c => c < 128 && (char.IsLetterOrDigit(c) || c == '-'));
    }
}
