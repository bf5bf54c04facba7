using System;
using System.Linq;
using System.Net.Mail;

namespace BridaRa.Helper
{
    public static class Validation
    {
        /// <summary>
        /// Checks whether a string represents an email address and is valid. 
        /// This is a BCL-alternative to using System.Net.Mail.MailAddress.
        /// </summary>
        /// <param name="emailList">The email or list of emails.</param>
        /// <param name="single">Whether only a single email is expected and provided.</param>
        /// <returns>Whether the string is a valid email.</returns>
        public static bool IsEmailValid(string emailList, bool single)
        {
            // Starts true, so input that holds no addresses after splitting (empty, or only
            // separators) counts as valid.
            var result = true;

            // Split the email addresses potentially split by a list and remove any empty array items.
            var emails = emailList.Split(new char[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // Check for whether we were expecting a single email address and there is more that one.
            if (single && emails.Count() > 1)
            {
                result = false;
            }

            // Make sure they are all valid email addresses.
            foreach (string email in emails)
            {
                // Exactly one '@' is allowed.
                if (email.Contains("@") && email.Split('@').Length == 2)
                {
                    int indexOf = email.IndexOf('@');
                    string localName = email.Substring(0, indexOf);
                    string domain = email.Substring(indexOf);
                    if (((localName.Length > 0) && (domain.Length > 3)) && ((domain.Contains(".") && (domain[domain.Length - 1] != '.')) && (domain[1] != '.')))
                    {
                        continue;
                    }
                }

                result = false;
            }

            return result;
        }
    }
}
