/*
 * Reports whether the current Windows user belongs to the built-in Administrators or Power Users
 * group, and returns the account name through the ref argument.
 */
using System;
using System.Security.Principal;

namespace ModelServerTypes
{
    public class SecurityUtil
    {
        public static bool IsAdminOrPowerUser(ref string strIdentity)
        {
            // Sets the policy for the whole application domain, so Thread.CurrentPrincipal there
            // resolves to a Windows principal whenever it has not been set explicitly.
            AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
            System.Security.Principal.WindowsIdentity winIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal winPrincipal = new System.Security.Principal.WindowsPrincipal(winIdentity);

            strIdentity = winPrincipal.Identity.Name;

            if (winPrincipal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator)
                || winPrincipal.IsInRole(System.Security.Principal.WindowsBuiltInRole.PowerUser))
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }
    }
}
