/*
 * Checks, and on Fix tries to grant, access rights for the NetworkService account on a configured
 * list of files and folders. Check and Fix both run ProcessInternal and differ only in its
 * onlyCheck flag. Existing files are only handed to IOHelper.GrantAccess on Fix. For folders, the
 * parent may be created first; the folder is then probed with CheckDirectory, which relies on
 * GetAccess running an Authz access check against the folder's security descriptor. On Fix,
 * ChangeAllowFolderAccess or its recursive variant grants access, bounded by a per-folder
 * node-count limit, and the collected messages set the final verdict.
 */
using Alnotor.Core.Helpers;
using Alnotor.Requirements;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;

namespace Alnotor.Requirements.Problems
{
	public class FolderAccessProblem : IProblem
	{
		/// <summary>
		/// Each entry may name a file or a folder; entries are handled one by one, and an exception
		/// on one is recorded without stopping the rest.
		/// </summary>
		private string[] _paths;

		/// <summary>
		/// When false, a path whose parent folder does not exist is skipped without any message.
		/// </summary>
		private bool _createIfParentNotExist;

		/// <summary>
		/// Selects ChangeAllowFolderAccessRecursive over ChangeAllowFolderAccess on Fix.
		/// </summary>
		private bool _recursiveRule;

		/// <summary>
		/// When true, Fix also grants access to the files directly inside each processed folder.
		/// </summary>
		private bool _withFiles;

		/// <summary>
		/// When true, Fix grants access even if CheckDirectory reported nothing for the path.
		/// </summary>
		private bool _force;

		[DllImport("advapi32.dll", EntryPoint = "GetEffectiveRightsFromAcl", SetLastError = true)]
		private static extern uint GetEffectiveRightsFromAcl(IntPtr pDacl, ref FolderAccessProblem.TRUSTEE pTrustee, ref int pAccessRights);

		[DllImport("advapi32.dll", EntryPoint = "GetNamedSecurityInfo", CharSet = CharSet.Auto)]
		private static extern uint GetNamedSecurityInfo(string pObjectName, FolderAccessProblem.SE_OBJECT_TYPE ObjectType, FolderAccessProblem.SECURITY_INFORMATION SecurityInfo, out IntPtr pSidOwner, out IntPtr pSidGroup, out IntPtr pDacl, out IntPtr pSacl, out IntPtr pSecurityDescriptor);

		[DllImport("advapi32.dll", EntryPoint = "BuildTrusteeWithSid", SetLastError = true)]
		private static extern void BuildTrusteeWithSid(ref FolderAccessProblem.TRUSTEE pTrustee, byte[] sid);

		/// <summary>
		/// GetAccess calls these Authz functions in order: resource manager, then client context
		/// from a SID, then the access check, and frees them in reverse.
		/// </summary>
		[DllImport("authz.dll", EntryPoint = "AuthzInitializeResourceManager", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool AuthzInitializeResourceManager(int flags, IntPtr pfnAccessCheck, IntPtr pfnComputeDynamicGroups, IntPtr pfnFreeDynamicGroups, string szResourceManagerName, out IntPtr phAuthzResourceManager);

		[DllImport("authz.dll", EntryPoint = "AuthzInitializeContextFromSid", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool AuthzInitializeContextFromSid(int flags, byte[] UserSid, IntPtr hAuthzResourceManager, IntPtr pExpirationTime, FolderAccessProblem.LUID Identifier, IntPtr DynamicGroupArgs, out IntPtr pAuthzClientContext);

		[DllImport("authz.dll", EntryPoint = "AuthzAccessCheck", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool AuthzAccessCheck(int flags, IntPtr hAuthzClientContext, ref FolderAccessProblem.AUTHZ_ACCESS_REQUEST pRequest, IntPtr AuditEvent, byte[] pSecurityDescriptor, byte[] OptionalSecurityDescriptorArray, int OptionalSecurityDescriptorCount, ref FolderAccessProblem.AUTHZ_ACCESS_REPLY pReply, out IntPtr phAccessCheckResults);

		[DllImport("authz.dll", EntryPoint = "AuthzFreeResourceManager", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool AuthzFreeResourceManager(IntPtr hAuthzResourceManager);

		[DllImport("authz.dll", EntryPoint = "AuthzFreeContext", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool AuthzFreeContext(IntPtr hAuthzCLientContext);

		[DllImport("authz.dll", EntryPoint = "AuthzFreeHandle", ExactSpelling = true, SetLastError = true)]
		private static extern bool AuthzFreeHandle(IntPtr hAccessCheckResults);

		/// <summary>
		/// Defaults: create missing parents, recurse into subfolders, skip files, no node limit, no
		/// forcing.
		/// </summary>
		public FolderAccessProblem(string[] paths) : this(paths, true, true, false, int.MaxValue, false)
		{
		}

		public FolderAccessProblem(string[] paths, bool createIfParentNotExist, bool recursiveRule, bool withFiles) : this(paths, createIfParentNotExist, recursiveRule, withFiles, int.MaxValue, false)
		{
		}

		/// <summary>
		/// The constructor sets this to true, so CheckDirectory examines only the given folder
		/// unless a caller sets it to false after construction.
		/// </summary>
		public bool OnlyRootFolder { get; set; }

		/// <summary>
		/// Applied per folder, not as a total: a folder whose file or subfolder count exceeds it
		/// has those entries skipped entirely.
		/// </summary>
		private int _maxRecursiveNodeCount = int.MaxValue;

        /// <summary>
        /// Matched against the last path segment with the default, case-sensitive comparer; such
        /// folders are not descended into by CheckDirectory.
        /// </summary>
        private HashSet<string> foldersNotToBeChecked = new HashSet<string> { "Backup", "Connections", "Logs", "Messages" };

		public FolderAccessProblem(string[] paths, bool createIfParentNotExist, bool recursiveRule, bool withFiles, int recursiveNodeCount, bool force)
		{
			this._force = force;
			this._maxRecursiveNodeCount = recursiveNodeCount;
			this._paths = paths;
			this._createIfParentNotExist = createIfParentNotExist;
			this._recursiveRule = recursiveRule;
			this._withFiles = withFiles;
			this.OnlyRootFolder = true;
		}

		public CheckResult Check(Dictionary<string, object> param)
		{
			return this.ProcessInternal(param, true);
		}

		public CheckResult Fix(Dictionary<string, object> param)
		{
			return this.ProcessInternal(param, false);
		}

        /// <summary>
        /// Returns an empty result for a missing folder. A folder failing CheckFolder yields one
        /// warning and its subfolders are not examined. Example with OnlyRootFolder false: root
        /// passes, child "Logs" is excluded, child "Data" fails, so the result holds one warning
        /// for "Data".
        /// </summary>
        private CheckResult CheckDirectory(string directoryPath)
        {
            CheckResult prepLog = new CheckResult();
            if (Directory.Exists(directoryPath))
            {
                if (!CheckFolder(directoryPath))
                {
                    // This warning is what makes HasAny true, which is how Fix decides that a path
                    // needs granting.
                    prepLog.ProcessMessage(MultiLang.TR.Translate("ARwG6Q-83", "No access rights for the NetworkService user: ") + directoryPath, CheckResult.MessageType.Warning, false);
                }
                else
                {
                    if (!OnlyRootFolder)
                    {
                        // A root folder that itself has an excluded name is still checked, but
                        // nothing below it is.
                        if (foldersNotToBeChecked.Contains(new DirectoryInfo(directoryPath).Name)) return prepLog;

                        IEnumerable<string> dirs = Directory.GetDirectories(directoryPath, "*", SearchOption.TopDirectoryOnly)
                            .Where(d => !foldersNotToBeChecked.Contains(new DirectoryInfo(d).Name));
                        
                        foreach (var dir in dirs)
                        {
                            prepLog.Combine(CheckDirectory(dir));
                        }
                    }                        
                }
            }

            return prepLog;
        }

        /// <summary>
        /// Messages accumulate across all paths in one result; the verdict is set only after every
        /// path has been tried.
        /// </summary>
        private CheckResult ProcessInternal(Dictionary<string, object> param, bool onlyCheck)
		{
			CheckResult result = new CheckResult();
			string[] paths = this._paths;
			for (int i = 0; i < paths.Length; i++)
			{
				string path = paths[i];
				try
				{
					// An existing file produces no message on Check; on Fix it is granted without
					// first testing its current rights.
					if (System.IO.File.Exists(path))
					{
						if (!onlyCheck)
						{
							IOHelper.GrantAccess(path);
						}
					}
					else
					{
						// GetParent may throw for an invalid path and returns null for a drive
						// root; either way the path is then skipped with no message.
						DirectoryInfo parent = null;
						try
						{
							parent = System.IO.Directory.GetParent(path);
						}
						catch
						{
						}
						if (parent != null && (this._createIfParentNotExist || parent.Exists))
						{
							if (!System.IO.Directory.Exists(parent.FullName))
							{
                                // On Check a missing parent is reported as an error, and
                                // CheckDirectory below then adds nothing because the folder cannot
                                // exist yet.
                                if (onlyCheck)
                                {
                                    result.ProcessMessage(MultiLang.TR.Translate("ARwG_g-84", "Folder not created:") + parent.FullName, CheckResult.MessageType.Error, false);
                                }                                
                                else
                                    System.IO.Directory.CreateDirectory(parent.FullName);
                            }

                            // Only the parent is ever created; the path itself is not, so on Fix a
                            // missing folder leaves CheckDirectory empty and is only touched when
                            // forced, where the grant methods ignore it.
                            if (onlyCheck)
                            {
                                CheckResult prepLog = CheckDirectory(path);
                                result.Combine(prepLog);
                            }
                            else if (_force || CheckDirectory(path).HasAny)
                            {
                                // Reached on Fix only when forced or when CheckDirectory produced
                                // at least one message for this path.
                                if (this._recursiveRule)
                                {
                                    FolderAccessProblem.ChangeAllowFolderAccessRecursive(path, this._withFiles, this._maxRecursiveNodeCount);
                                }
                                else
                                {
                                    FolderAccessProblem.ChangeAllowFolderAccess(path, this._withFiles, this._maxRecursiveNodeCount);
                                }
                            }
                        }
					}
				}
				catch (Exception ex)
				{
					// Any exception for this path, including from granting or folder creation,
					// becomes an error message and the loop moves to the next path.
					result.ProcessMessage(ex.Message, CheckResult.MessageType.Error, false);
				}
			}
			// Error is applied after Warning so it overrides it; with neither, the verdict keeps
			// whatever CheckResult starts with.
			if (result.HasWarning)
            {
				result.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
            }
            if (result.HasCritical || result.HasError)
            {
                result.ResultVerdict = CheckResult.DiagnosticsVerdict.Error;
            }
			return result;
		}

		/// <summary>
		/// Asks Authz which rights the given SID would get from the object's security descriptor.
		/// The request asks for 2031616, the same value as ACCESS_MASK.STANDARD_RIGHTS_ALL, and the
		/// granted mask is read back from the reply's unmanaged buffer. Init or check failures
		/// raise Win32Exception; cleanup failures are swallowed.
		/// </summary>
		private static FolderAccessProblem.ACCESS_MASK GetAccess(string folder, SecurityIdentifier sid)
		{
			IntPtr hAuthzClientContext = IntPtr.Zero;
			IntPtr hAuthzResourceManager = IntPtr.Zero;
			IntPtr pReply = IntPtr.Zero;
			IntPtr pRequest = IntPtr.Zero;
			IntPtr phAccessCheckResults = IntPtr.Zero;
			FolderAccessProblem.LUID unusedSid;
			unusedSid = default(FolderAccessProblem.LUID);
			// Authz takes the SID in its binary form, both for the client context and as
			// PrincipalSelfSid.
			byte[] byteSid = new byte[sid.BinaryLength];
			sid.GetBinaryForm(byteSid, 0);
			// GrantedAccessMask points to one 32-bit slot because ResultListLength is 1, a single
			// result for the whole object with no object type list.
			FolderAccessProblem.AUTHZ_ACCESS_REPLY accessReply = new FolderAccessProblem.AUTHZ_ACCESS_REPLY
			{
				Error = Marshal.AllocHGlobal(1020),
				GrantedAccessMask = Marshal.AllocHGlobal(sizeof(uint)),
				ResultListLength = 1,
				SaclEvaluationResults = IntPtr.Zero
			};
			FolderAccessProblem.AUTHZ_ACCESS_REQUEST request = new FolderAccessProblem.AUTHZ_ACCESS_REQUEST
			{
				DesiredAccess = 2031616,
				PrincipalSelfSid = byteSid,
				ObjectTypeList = null,
				ObjectTypeListLength = 0,
				OptionalArguments = IntPtr.Zero
			};
			// These marshalled copies are freed in the finally block; the Authz call itself
			// receives request and accessReply by ref.
			pRequest = Marshal.AllocHGlobal(Marshal.SizeOf<FolderAccessProblem.AUTHZ_ACCESS_REQUEST>(request));
			Marshal.StructureToPtr(request, pRequest, false);
			pReply = Marshal.AllocHGlobal(Marshal.SizeOf<FolderAccessProblem.AUTHZ_ACCESS_REPLY>(accessReply));
			Marshal.StructureToPtr(accessReply, pReply, false);
			try
			{
				FileInfo cFileInfo = new FileInfo(folder);
				// The security descriptor is taken as the binary form of the object's access
				// control, read through FileInfo on the given path.
				byte[] secDesc = cFileInfo.GetAccessControl().GetSecurityDescriptorBinaryForm();
				// The flag value 1 equals AuthzResourceManagerFlags.NO_AUDIT.
				if (!FolderAccessProblem.AuthzInitializeResourceManager(1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, "", out hAuthzResourceManager))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				// Flags 0 and a zeroed LUID are passed alongside the SID.
				if (!FolderAccessProblem.AuthzInitializeContextFromSid(0, byteSid, hAuthzResourceManager, IntPtr.Zero, unusedSid, IntPtr.Zero, out hAuthzClientContext))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				if (!FolderAccessProblem.AuthzAccessCheck(0, hAuthzClientContext, ref request, IntPtr.Zero, secDesc, null, 0, ref accessReply, out phAccessCheckResults))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				// The returned mask reflects only the rights requested in DesiredAccess.
				return (FolderAccessProblem.ACCESS_MASK)((uint)Marshal.ReadInt32(accessReply.GrantedAccessMask));
			}
			catch
			{
				throw;
			}
			finally
			{
				// Exceptions during cleanup are caught below so they neither replace the returned
				// mask nor hide an exception already propagating.
				try
				{
					if (accessReply.GrantedAccessMask != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(accessReply.GrantedAccessMask);
					}
					if (accessReply.Error != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(accessReply.Error);
					}
					if (pReply != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(pReply);
					}
					if (pRequest != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(pRequest);
					}
					if (phAccessCheckResults != IntPtr.Zero)
					{
						FolderAccessProblem.AuthzFreeHandle(phAccessCheckResults);
					}
					if (hAuthzClientContext != IntPtr.Zero && !FolderAccessProblem.AuthzFreeContext(hAuthzClientContext))
					{
						throw new Win32Exception(Marshal.GetLastWin32Error());
					}
					if (hAuthzResourceManager != IntPtr.Zero && !FolderAccessProblem.AuthzFreeResourceManager(hAuthzResourceManager))
					{
						throw new Win32Exception(Marshal.GetLastWin32Error());
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// A missing folder counts as passing, and any exception counts as failing, including an
		/// unreadable ACL from GetAccessControl. Every bit of STANDARD_RIGHTS_ALL must be granted:
		/// 2031616 is DELETE + READ_CONTROL + WRITE_DAC + WRITE_OWNER + SYNCHRONIZE, so a mask
		/// lacking WRITE_OWNER alone gives false.
		/// </summary>
		private static bool CheckFolder(string path)
		{
			bool result;
			try
			{
				if (!System.IO.Directory.Exists(path))
				{
					result = true;
				}
				else
				{
					DirectoryInfo folderInfo = new DirectoryInfo(path);
					folderInfo.GetAccessControl();
					SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
					bool accessOk = false;
					if ((FolderAccessProblem.GetAccess(path, si) & FolderAccessProblem.ACCESS_MASK.STANDARD_RIGHTS_ALL) == FolderAccessProblem.ACCESS_MASK.STANDARD_RIGHTS_ALL)
					{
						accessOk = true;
					}
					result = accessOk;
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Grants the folder only when CheckFolder fails, and lets that grant's exception
		/// propagate. Files are granted unconditionally and each file's failure is ignored.
		/// Example: with maxNodeCount 100 and 150 files, no file is granted at all, while the
		/// folder itself was still handled.
		/// </summary>
		private static void ChangeAllowFolderAccess(string folderPath, bool withFiles, int maxNodeCount)
		{
			if (System.IO.Directory.Exists(folderPath))
			{
				try
				{
					if (!FolderAccessProblem.CheckFolder(folderPath))
					{
						IOHelper.GrantAccess(folderPath);
					}
				}
				catch (Exception)
				{
					throw;
				}
				if (withFiles)
				{
					string[] files = System.IO.Directory.GetFiles(folderPath);
					if (files.Length > maxNodeCount)
					{
						return;
					}
					foreach (string path in files)
					{
						try
						{
							// Rooted entries are used as they are; others are combined with
							// folderPath.
							if (System.IO.Path.IsPathRooted(path))
							{
								IOHelper.GrantAccess(path);
							}
							else
							{
								IOHelper.GrantAccess(System.IO.Path.Combine(folderPath, path));
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles the folder, then every subfolder to unlimited depth, continuing past failures
		/// and rethrowing only the first one afterwards, so ProcessInternal records a single error
		/// for the whole tree.
		/// </summary>
		private static void ChangeAllowFolderAccessRecursive(string folder, bool withFiles, int maxNodeCount)
		{
			// A folder that cannot be granted does not stop the others; the first failure is reported at the end.
			Exception firstError = null;
			try
			{
				FolderAccessProblem.ChangeAllowFolderAccess(folder, withFiles, maxNodeCount);
			}
			catch (Exception ex)
			{
				firstError = ex;
			}
			string[] subFolders = System.IO.Directory.Exists(folder) ? System.IO.Directory.GetDirectories(folder) : new string[0];
			// The limit skips all subfolders of this folder rather than a prefix of them; deeper
			// levels are never reached through it.
			if (subFolders.Length > maxNodeCount)
			{
				subFolders = new string[0];
			}
			foreach (string path in subFolders)
			{
				try
				{
					if (System.IO.Path.IsPathRooted(path))
					{
						FolderAccessProblem.ChangeAllowFolderAccessRecursive(path, withFiles, maxNodeCount);
					}
					else
					{
						FolderAccessProblem.ChangeAllowFolderAccessRecursive(System.IO.Path.Combine(folder, path), withFiles, maxNodeCount);
					}
				}
				catch (Exception ex)
				{
					if (firstError == null)
						firstError = ex;
				}
			}
			if (firstError != null)
			{
				throw firstError;
			}
		}

		/// <summary>
		/// Always true, so callers are never told that Fix can be skipped.
		/// </summary>
		public bool NeedFix()
		{
			return true;
		}

		/// <summary>
		/// Bit values for Windows access masks; the shown code tests only STANDARD_RIGHTS_ALL,
		/// against the mask GetAccess returns.
		/// </summary>
		[Flags]
		public enum ACCESS_MASK : uint
		{
			DELETE = 65536U,
			READ_CONTROL = 131072U,
			WRITE_DAC = 262144U,
			WRITE_OWNER = 524288U,
			SYNCHRONIZE = 1048576U,
			STANDARD_RIGHTS_REQUIRED = 983040U,
			STANDARD_RIGHTS_READ = 131072U,
			STANDARD_RIGHTS_WRITE = 131072U,
			STANDARD_RIGHTS_EXECUTE = 131072U,
			STANDARD_RIGHTS_ALL = 2031616U,
			SPECIFIC_RIGHTS_ALL = 65535U,
			ACCESS_SYSTEM_SECURITY = 16777216U,
			MAXIMUM_ALLOWED = 33554432U,
			GENERIC_READ = 2147483648U,
			GENERIC_WRITE = 1073741824U,
			GENERIC_EXECUTE = 536870912U,
			GENERIC_ALL = 268435456U,
			DESKTOP_READOBJECTS = 1U,
			DESKTOP_CREATEWINDOW = 2U,
			DESKTOP_CREATEMENU = 4U,
			DESKTOP_HOOKCONTROL = 8U,
			DESKTOP_JOURNALRECORD = 16U,
			DESKTOP_JOURNALPLAYBACK = 32U,
			DESKTOP_ENUMERATE = 64U,
			DESKTOP_WRITEOBJECTS = 128U,
			DESKTOP_SWITCHDESKTOP = 256U,
			WINSTA_ENUMDESKTOPS = 1U,
			WINSTA_READATTRIBUTES = 2U,
			WINSTA_ACCESSCLIPBOARD = 4U,
			WINSTA_CREATEDESKTOP = 8U,
			WINSTA_WRITEATTRIBUTES = 16U,
			WINSTA_ACCESSGLOBALATOMS = 32U,
			WINSTA_EXITWINDOWS = 64U,
			WINSTA_ENUMERATE = 256U,
			WINSTA_READSCREEN = 512U,
			WINSTA_ALL_ACCESS = 895U
		}

		[Flags]
		public enum AuthzAccessCheckFlags
		{
			NONE,
			NO_DEEP_COPY_SD
		}

		[Flags]
		public enum AuthzContextFlags
		{
			NONE = 0,
			SKIP_TOKEN_GROUPS = 2,
			REQUIRE_S4U_LOGON = 4,
			COMPUTE_PRIVILEGES = 8
		}

		/// <summary>
		/// NO_AUDIT (1) is the value GetAccess passes as a literal to
		/// AuthzInitializeResourceManager.
		/// </summary>
		[Flags]
		public enum AuthzResourceManagerFlags
		{
			NONE = 0,
			NO_AUDIT = 1,
			INITIALIZE_UNDER_IMPERSONATION = 2,
			VALID_INIT_FLAGS = 3
		}

		private enum MULTIPLE_TRUSTEE_OPERATION
		{
			NO_MULTIPLE_TRUSTEE,
			TRUSTEE_IS_IMPERSONATE
		}

		public enum OBJECT_TYPE_LEVEL
		{
			ACCESS_OBJECT_GUID,
			ACCESS_PROPERTY_SET_GUID,
			ACCESS_PROPERTY_GUID,
			ACCESS_MAX_LEVEL = 4
		}

		[Flags]
		private enum SECURITY_INFORMATION : uint
		{
			OWNER_SECURITY_INFORMATION = 1U,
			GROUP_SECURITY_INFORMATION = 2U,
			DACL_SECURITY_INFORMATION = 4U,
			SACL_SECURITY_INFORMATION = 8U,
			UNPROTECTED_SACL_SECURITY_INFORMATION = 268435456U,
			UNPROTECTED_DACL_SECURITY_INFORMATION = 536870912U,
			PROTECTED_SACL_SECURITY_INFORMATION = 1073741824U,
			PROTECTED_DACL_SECURITY_INFORMATION = 2147483648U
		}

		private enum SE_OBJECT_TYPE
		{
			SE_UNKNOWN_OBJECT_TYPE,
			SE_FILE_OBJECT,
			SE_SERVICE,
			SE_PRINTER,
			SE_REGISTRY_KEY,
			SE_LMSHARE,
			SE_KERNEL_OBJECT,
			SE_WINDOW_OBJECT,
			SE_DS_OBJECT,
			SE_DS_OBJECT_ALL,
			SE_PROVIDER_DEFINED_OBJECT,
			SE_WMIGUID_OBJECT,
			SE_REGISTRY_WOW64_32KEY
		}

		/// <summary>
		/// Field order follows the native reply structure passed by ref to AuthzAccessCheck;
		/// GetAccess fills the pointer fields with buffers it frees itself.
		/// </summary>
		public struct AUTHZ_ACCESS_REPLY
		{
			public int ResultListLength;

			public IntPtr GrantedAccessMask;

			public IntPtr SaclEvaluationResults;

			public IntPtr Error;
		}

		/// <summary>
		/// Field order follows the native request structure; GetAccess leaves the object type list
		/// empty and OptionalArguments zero.
		/// </summary>
		public struct AUTHZ_ACCESS_REQUEST
		{
			public int DesiredAccess;

			public byte[] PrincipalSelfSid;

			public FolderAccessProblem.OBJECT_TYPE_LIST[] ObjectTypeList;

			public int ObjectTypeListLength;

			public IntPtr OptionalArguments;
		}

		/// <summary>
		/// GetAccess passes this zeroed to AuthzInitializeContextFromSid.
		/// </summary>
		public struct LUID
		{
			public uint LowPart;

			public int HighPart;
		}

		public struct OBJECT_TYPE_LIST
		{
			private FolderAccessProblem.OBJECT_TYPE_LEVEL Level;

			private int Sbz;

			private IntPtr ObjectType;
		}

		/// <summary>
		/// Sequential layout matches the native structure expected by BuildTrusteeWithSid and
		/// GetEffectiveRightsFromAcl.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct TRUSTEE
		{
			public IntPtr pMultipleTrustee;

			public FolderAccessProblem.MULTIPLE_TRUSTEE_OPERATION MultipleTrusteeOperation;

			public FolderAccessProblem.TRUSTEE_FORM TrusteeForm;

			public FolderAccessProblem.TRUSTEE_TYPE TrusteeType;

			public IntPtr ptstrName;
		}

		private enum TRUSTEE_FORM
		{
			TRUSTEE_IS_SID,
			TRUSTEE_IS_NAME,
			TRUSTEE_BAD_FORM,
			TRUSTEE_IS_OBJECTS_AND_SID,
			TRUSTEE_IS_OBJECTS_AND_NAME
		}

		private enum TRUSTEE_TYPE
		{
			TRUSTEE_IS_UNKNOWN,
			TRUSTEE_IS_USER,
			TRUSTEE_IS_GROUP,
			TRUSTEE_IS_DOMAIN,
			TRUSTEE_IS_ALIAS,
			TRUSTEE_IS_WELL_KNOWN_GROUP,
			TRUSTEE_IS_DELETED,
			TRUSTEE_IS_INVALID,
			TRUSTEE_IS_COMPUTER
		}
	}
}
