using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Principal;

namespace Pelmevel.osintegration  {
	/// <summary>
	/// Answers whether the current Windows user is an administrator, either by the token's active
	/// role or by directory group membership.
	/// </summary>
	public class OsUsers  {

		 public bool isRoot(	) {
		    return IsCurrentUserAdmin(true);
		 }

		/// <summary>
		/// With checkCurrentRole true, a process running without elevation under an admin account
		/// reports false, because only the token's current role is tested.
		/// </summary>
		public bool IsCurrentUserAdmin(bool checkCurrentRole = true) {
		    var admin = false;

		    using (var currentIdentity = WindowsIdentity.GetCurrent()) {
		      if (checkCurrentRole) {
		        var currentPrincipal = new WindowsPrincipal(currentIdentity);
		        admin = currentPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
		      } else {
		        admin = IsAdministratorNoCache(currentIdentity.Name);
		      }
		    }
		    return admin;
		  }

		private bool IsAdministratorNoCache(string username) {
		    PrincipalContext principalContext;
		    try {
		      // Throws ActiveDirectoryObjectNotFoundException when the machine has no domain,
		      // which sends the lookup to the local machine store.
		      Domain.GetComputerDomain();

		      try {
		        principalContext = new PrincipalContext(ContextType.Domain);
		      } catch (PrincipalServerDownException) {
		        // can't access domain, switch to local machine
		        principalContext = new PrincipalContext(ContextType.Machine);
		      }
		    } catch (ActiveDirectoryObjectNotFoundException)  {
		      // not in a domain
		      principalContext = new PrincipalContext(ContextType.Machine);
		    }

		    // Returns null when the name is not found in the chosen context, and that case counts
		    // as not administrator.
		    var userPrincipal = UserPrincipal.FindByIdentity(principalContext, username);
		    if (userPrincipal != null) {
		      var authGroups = userPrincipal.GetAuthorizationGroups();
		      // Any one of the four well-known admin SIDs among the authorization groups is
		      // enough.
		      return authGroups.Any(principal => principal.Sid.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid) ||
		                                         principal.Sid.IsWellKnown(WellKnownSidType.AccountDomainAdminsSid) ||
		                                         principal.Sid.IsWellKnown(WellKnownSidType.AccountAdministratorSid) ||
		                                         principal.Sid.IsWellKnown(WellKnownSidType.AccountEnterpriseAdminsSid));
		    } else {
		      return false;
		    }
		  }

		 public String getRunningUser() {
		    return System.Environment.UserName;
		 }

	}
}
