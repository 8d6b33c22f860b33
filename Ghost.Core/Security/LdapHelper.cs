using System;

namespace Ghost.Core.Security
{
    public static class LdapHelper
    {
        public static bool IsAuthenticated(string path, string userName, string password)
        {
            bool authenticated = false;
            foreach (string item in path.Split(';'))
            {
                path = item;

                // The check matches "ldap" anywhere in the entry, so an entry such as "ldaphost"
                // is also used without a prefix.
                if (!path.ToLower().Contains("ldap"))
                {
                    path = "LDAP://" + path;
                }

                System.DirectoryServices.DirectoryEntry entry = new(path, userName, password, System.DirectoryServices.AuthenticationTypes.Secure);

                try
                {
                    using (System.DirectoryServices.DirectorySearcher directorySearcher = new(entry))
                    {
                        directorySearcher.ServerTimeLimit = new TimeSpan(0, 0, 30);
                        directorySearcher.ClientTimeout = new TimeSpan(0, 0, 30);
                        // The search forces the bind, so wrong credentials or an unreachable
                        // server surface here as an exception.
                        directorySearcher.FindOne();
                    }

                    return true;
                }
                catch (Exception)
                {
                    authenticated = false;
                }
            }

            return authenticated;
        }

        /// <summary>
        /// For each requested property of each matching user, one "name=value" line ending in
        /// lineFeed is appended per value. A server that throws is skipped silently.
        /// </summary>
        public static string GetLdapUser(string path, string userName, string password, string[] properties, string lineFeed)
        {
            System.Text.StringBuilder returnValue = new();

            foreach (string item in path.Split(';'))
            {
                try
                {
                    path = item;

                    if (!path.ToLower().Contains("ldap"))
                    {
                        path = "LDAP://" + path;
                    }

                    //escape user name for evaluation
                    string escapedUserName = System.Text.RegularExpressions.Regex.Replace(userName, @"[\(\)\*\\]", match =>
                            ("\\" + ((int)match.Value[0]).ToString("x")),
                            System.Text.RegularExpressions.RegexOptions.Compiled);

                    //query string
                    string queryString = "(&(objectCategory=person)(objectClass=user)(sAMAccountName={0}))";

                    // Parentheses, asterisks and backslashes in the user name become a backslash
                    // plus their hex code, so "a*b" turns into "a\2ab" and matches literally.
                    queryString = string.Format(queryString, escapedUserName);

                    using (System.DirectoryServices.DirectoryEntry entry = new(path, userName, password))
                    {
                        using (System.DirectoryServices.DirectorySearcher directorySearcher = new(entry, queryString, properties, System.DirectoryServices.SearchScope.Subtree))
                        {
                            using System.DirectoryServices.SearchResultCollection hits = directorySearcher.FindAll();

                            if (hits == null)
                            {
                                // This return drops anything already gathered from earlier
                                // servers.
                                return "CANNOT LOCATE USER";
                            }

                            foreach (System.DirectoryServices.SearchResult hit in hits)
                            {
                                foreach (string propertyName in properties)
                                {
                                    foreach (object value in hit.Properties[propertyName])
                                    {
                                        returnValue.Append(propertyName).Append('=').Append(value).Append(lineFeed);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Output from several servers is concatenated, and an empty string means no server
            // returned a match.
            return returnValue.ToString();
        }
    }
}
