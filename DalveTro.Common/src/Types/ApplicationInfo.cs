/*
 * Describes the application behind a clipboard change or the foreground window. The static
 * factories turn a native window handle into a Process, and the Process constructor reads from it
 * the executable path, a blacklist flag and a display name. Each property raises change
 * notification through BindableBase only when its value changes. Instances order and compare on
 * the blacklist flag, display name and path, and the nested comparer matches paths with * and ?
 * wildcards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using DalveTro.Common.Util;
using Microsoft.Practices.Prism.Mvvm;

namespace DalveTro.Common.Types
{
    public class ApplicationInfo : BindableBase, IComparable<ApplicationInfo>, IEqualityComparer<ApplicationInfo>
    {
        private string _displayName = String.Empty;
        private string _path = String.Empty;
        private bool _isBlacklisted;

        /// <summary>
        /// A null process leaves the empty-string defaults and a false flag in place, so a factory
        /// that finds no process still returns an empty instance rather than null.
        /// </summary>
        public ApplicationInfo(Process process)
        {
            if (process == null)
                return;

            // Reading MainModule can throw Win32Exception or InvalidOperationException, for
            // example when another process can't be inspected. Both are logged, and any fields
            // already set before the throw keep their values.
            try
            {
                _path = process.MainModule.FileName;
                _isBlacklisted = BlacklistedApplicationsHelper.IsApplicationBlacklisted(_path);

                // The display name falls back from the file description to the product name and
                // then to the process name; each step is tried only when the previous one is null
                // or whitespace.
                _displayName = process.MainModule.FileVersionInfo.FileDescription;
                if (String.IsNullOrWhiteSpace(_displayName))
                    _displayName = process.MainModule.FileVersionInfo.ProductName;

                if (String.IsNullOrWhiteSpace(_displayName))
                    _displayName = process.ProcessName;
            }
            catch (Win32Exception ex)
            {
                ExceptionLogger.Write("ApplicationInfo", ex);
            }
            catch (InvalidOperationException ex)
            {
                ExceptionLogger.Write("ApplicationInfo", ex);
            }
        }

        public ApplicationInfo() { }

        /// <summary>
        /// Resolves the window that owns the clipboard first, and falls back to the foreground
        /// window as GetClipboardSenderProcess decides.
        /// </summary>
        public static ApplicationInfo FromClipboardOwner()
        {
            return new ApplicationInfo(GetClipboardSenderProcess(NativeMethods.GetClipboardOwner(), NativeMethods.GetForegroundWindow()));
        }

        public static ApplicationInfo FromForegroundWindow()
        {
            return new ApplicationInfo(GetWindowHandleProcess(NativeMethods.GetForegroundWindow()));
        }

        /// <summary>
        /// Returns the owner's process unless it is null, runs from RuntimeBroker.exe, or its main
        /// module can't be read (Win32Exception). In each of those cases the foreground window's
        /// process is used instead.
        /// </summary>
        private static Process GetClipboardSenderProcess(IntPtr clipboardOwnerHandle, IntPtr foregroundWindowHandle)
        {
            Process clipboardOwnerProcess = GetWindowHandleProcess(clipboardOwnerHandle);
            try
            {
                if (clipboardOwnerProcess != null
                    && !clipboardOwnerProcess.MainModule.FileName.EndsWith("RuntimeBroker.exe", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Return the clipboard owner, but in case of RuntimeBroker.exe, use foreground window instead
                    return clipboardOwnerProcess;
                }
            }
            catch (Win32Exception) { }
            
            return GetWindowHandleProcess(foregroundWindowHandle); // this could also be null
        }

        /// <summary>
        /// Maps a window handle to its owning process. A zero handle, a zero process id or any
        /// exception (which is logged) yields null.
        /// </summary>
        private static Process GetWindowHandleProcess(IntPtr windowHandle)
        {
            if (windowHandle == IntPtr.Zero)
                return null;

            try
            {
                uint windowProcessId;
                NativeMethods.GetWindowThreadProcessId(windowHandle, out windowProcessId);

                // A zero id is treated as no process rather than passed to GetProcessById.
                return windowProcessId != 0 ? Process.GetProcessById((int) windowProcessId) : null;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Write("GetWindowHandleProcess encountered exception", ex);
                return null;
            }
        }
        
        public bool IsBlacklisted
        {
            get { return _isBlacklisted; }
            set
            {
                if (value == _isBlacklisted) return;
                SetProperty(ref _isBlacklisted, value);
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (value == _displayName) return;
                SetProperty(ref _displayName, value);
            }
        }

        public string Path
        {
            get { return _path; }
            set
            {
                if (value == _path) return;
                SetProperty(ref _path, value);
            }
        }

        /// <summary>
        /// Orders non-blacklisted items before blacklisted ones, because false sorts before true.
        /// Ties are broken by display name and then by path, both case-insensitive. A null argument
        /// sorts after this instance. Example: {false, "Notes"} precedes {true, "Alpha"} despite
        /// the names.
        /// </summary>
        public int CompareTo(ApplicationInfo obj)
        {
            if (obj == null)
                return -1;
            
            if (IsBlacklisted.CompareTo(obj.IsBlacklisted) != 0)
                return IsBlacklisted.CompareTo(obj.IsBlacklisted);

            if (string.Compare(DisplayName, obj.DisplayName, StringComparison.InvariantCultureIgnoreCase) != 0)
                return string.Compare(DisplayName, obj.DisplayName, StringComparison.InvariantCultureIgnoreCase);

            return string.Compare(Path, obj.Path, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Equality uses the same three fields that CompareTo orders by, with names and paths
        /// compared case-insensitively.
        /// </summary>
        public bool Equals(ApplicationInfo x, ApplicationInfo y)
        {
            return x.IsBlacklisted.Equals(y.IsBlacklisted)
                   && x.DisplayName.Equals(y.DisplayName, StringComparison.InvariantCultureIgnoreCase)
                   && x.Path.Equals(y.Path, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Hashes the display name and path ignoring case, as Equals compares them, so items equal
        /// under Equals get equal hashes.
        /// </summary>
        public int GetHashCode(ApplicationInfo obj)
        {
            // Uses the multiply-by-31 combination, so the order in which the fields are folded in
            // affects the result.
            int result = StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.DisplayName);
            result = 31*result + StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.Path);
            return 31*result + obj.IsBlacklisted.GetHashCode();
        }

        /// <summary>
        /// Equality comparer that treats the first item's Path as a wildcard pattern and the second
        /// item's Path as the text to test.
        /// </summary>
        public class ApplicationInfoPathComparer : IEqualityComparer<ApplicationInfo>
        {
            public bool Equals(ApplicationInfo x, ApplicationInfo y)
            {
                // Escaping makes every character literal; then the escaped * becomes .* and the
                // escaped ? becomes . (a single character). The pattern is unanchored and
                // case-insensitive, so "C:\Apps\*.exe" matches any y.Path that contains "C:\Apps\"
                // followed later by ".exe". The result depends on argument order.
                var pattern = new Regex(Regex.Escape(x.Path).Replace(@"\*", ".*").Replace(@"\?", "."), RegexOptions.IgnoreCase);
                return pattern.IsMatch(y.Path);
            }

            public int GetHashCode(ApplicationInfo obj)
            {
                return obj.Path.GetHashCode();
            }
        }
    }
}
