/*
 * Static helpers for a WPF desktop program: path and file-name building, query-string parsing,
 * hashing, encryption, image sniffing and thumbnails, enum descriptions, COM registration and
 * logging hooks. The type initializer runs the license provider first and then builds a
 * per-process cache folder under roaming AppData. That folder backs CachedDirectory and
 * NewTempFilePath, and a background task removes folders left by processes that are no longer
 * running. The name builders share LimitFileName, whose limit MaxFileNameLength can override;
 * together with MaxFilePathLength it also drives CheckDirectoryNameLength. LogFatal sends errors
 * to the optional Logger, or throws them when a debugger is attached.
 */
using NortaRix.Lib.WPF.Interfaces;
using NortaRix.Lib.WPF.Licensing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Xaml;
using Microsoft.Win32;
using Environment = System.Environment;

namespace NortaRix.Lib.WPF.Helpers
{
    /// <summary>
    /// All members are static, and the static constructor runs before the first use of any of them,
    /// so even a call to IsPhone triggers the license check and the cache setup.
    /// </summary>
    public static class LibHelper
    {
        #region 字段或属性

        #region CreateCachedDirectory

        /// <summary>
        /// Directory of the assembly that contains LibHelper, resolved once; it differs from the
        /// executable's folder when the library is loaded from elsewhere.
        /// </summary>
        private static readonly string _baseDirectory =
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Not anchored, so IsMatch succeeds when any part of the text looks like an address. It is
        /// compiled once and reused by IsUrl and, through it, by OpenUrlInBrowser.
        /// </summary>
        private static readonly Regex m_UrlRegex = new Regex(
            @"((([A-Za-z]{3,9}:(?:\/\/)?)(?:[-;:&=\+\$,\w]+@)?[A-Za-z0-9.-]+(:[0-9]+)?|(?:ww‌​w.|[-;:&=\+\$,\w]+@)[A-Za-z0-9.-]+)((?:\/[\+~%\/.\w-_]*)?\??(?:[-\+=&;%@.\w_]*)#?‌​(?:[\w]*))?)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Anchored at both ends, so the whole string must be exactly eleven digits with a leading
        /// 1: "12345678901" matches, but the same digits with a leading space or a plus sign do
        /// not.
        /// </summary>
        private static readonly Regex m_PhoneRegex = new Regex(@"^1[0-9]{10}$",
            RegexOptions.Compiled);

        /// <summary>
        /// Runs once before any member is used. The license check comes first, so if it throws, the
        /// type fails to initialize and every later use of LibHelper throws
        /// TypeInitializationException; CachedDirectory is set only after the check returns.
        /// </summary>
        static LibHelper()
        {
            new Licensing.LicenseProvider().GetLicense(LicenseManager.CurrentContext, typeof(LibHelper), null, true)?.Dispose();
            CreateCachedDirectory();
        }

        /// <summary>
        /// Builds AppData\...\&lt;process name&gt;\&lt;process id&gt;, stores it in CachedDirectory
        /// and starts a background sweep of the sibling id folders. Keying the folder by process id
        /// gives each running instance of the same program its own cache.
        /// </summary>
        private static void CreateCachedDirectory()
        {
            var currentProcess = Process.GetCurrentProcess();
            string processName = currentProcess.ProcessName;
            char[] nameChars = processName.ToCharArray();
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            // Each character that is not allowed in a file name is replaced with '_', so the
            // folder name keeps the length of the process name.
            for (int i = 0; i < nameChars.Length; i++)
            {
                if (invalidFileNameChars.Contains(nameChars[i]))
                {
                    nameChars[i] = '_';
                }
            }

            // Uses roaming AppData, creating it if missing, then fixed subfolders and the
            // sanitized process name; the per-process folder sits one level below dirPath.
            string dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "peldaro", "ZhiBo", "vzantemp", new string(nameChars));
            // CachedDirectory is assigned even if the creation below fails, and the background
            // task tries to create it again.
            CachedDirectory = Path.Combine(dirPath, currentProcess.Id.ToString());
            if (!Directory.Exists(CachedDirectory))
            {
                try
                {
                    // Denied access is swallowed so type initialization can go on; other IO errors
                    // are not caught here and fail the static constructor.
                    Directory.CreateDirectory(CachedDirectory);
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            // The process handle is released before the task starts; the task uses only the
            // captured processName and dirPath.
            currentProcess.Dispose();

            // Runs off the calling thread, so the sweep can overlap with the first uses of
            // CachedDirectory.
            Task.Factory.StartNew(() =>
            {
                if (!Directory.Exists(dirPath)) return;

                // Only folders whose names parse as an int are considered, so any other folders in
                // dirPath are left alone.
                foreach (string subDir in Directory.GetDirectories(dirPath))
                {
                    string dirName = Path.GetFileName(subDir);
                    int processId;
                    if (!int.TryParse(dirName, out processId)) continue;

                    Process ownerProcess;
                    try
                    {
                        // GetProcessById throws when no process has that id, and null then marks
                        // the folder as left behind.
                        ownerProcess = Process.GetProcessById(processId);
                    }
                    catch
                    {
                        ownerProcess = null;
                    }

                    try
                    {
                        // A folder is kept only when its id belongs to a running process with the
                        // same name, ignoring case. This keeps the current instance's folder and
                        // those of other live instances, while an id reused by an unrelated
                        // program counts as stale: folder 4120, with process 4120 running under
                        // another name, is deleted.
                        if (ownerProcess != null && string.Equals(processName, ownerProcess.ProcessName, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // DeleteDirectory reports failure by returning false, so a folder still in
                        // use stays until a later sweep.
                        DeleteDirectory(Path.Combine(dirPath, dirName));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        ownerProcess?.Dispose();
                    }
                }

                // Creates the cache folder again in case the first attempt failed or the folder
                // was removed in the meantime.
                if (!Directory.Exists(CachedDirectory))
                {
                    Directory.CreateDirectory(CachedDirectory);
                }
            });
        }

        /// <summary>
        ///     Gets the full physical path to the Bin folder for the current application.
        /// </summary>
        public static string BaseDirectory => _baseDirectory;

        /// <summary>
        ///     Gets the cache temporary directory for the current application.
        /// </summary>
        public static string CachedDirectory { get; private set; }

        #endregion

        /// <summary>
        /// Optional sink; while it is null, LogFatal and LogInfo do nothing outside a debugger. The
        /// setter is internal, so only code in this assembly can assign it.
        /// </summary>
        internal static ILogger Logger { get; set; }


        /// <summary>
        /// Drives LogFatal and LogInfo: with a debugger attached, fatal messages are thrown instead
        /// of logged and info messages are dropped.
        /// </summary>
        public static bool IsDebugMode => Debugger.IsAttached;

        /// <summary>
        /// An 8-byte pointer means the current process runs as 64-bit; this says nothing about the
        /// operating system.
        /// </summary>
        public static bool Is64BitProcess => IntPtr.Size == 8;

        /// <summary>
        /// Zero means no override, and LimitFileName then uses its own maxLength argument. A
        /// positive value replaces that argument for every caller and is also kept free out of
        /// MaxFilePathLength by CheckDirectoryNameLength.
        /// </summary>
        public static int MaxFileNameLength { get; set; } = 0;

        /// <summary>
        /// Total path budget in characters, checked by CheckDirectoryNameLength; the path builders
        /// do not enforce it themselves.
        /// </summary>
        public static int MaxFilePathLength { get; set; } = 250;

        #endregion


        #region 公开方法

        /// <summary>
        /// Because the pattern is not anchored, text that merely contains an address-like part
        /// returns true; code that needs the whole string to be an address must also parse it, as
        /// OpenUrlInBrowser does.
        /// </summary>
        public static bool IsUrl(string str)
        {
            if (str == null) return false;
            return m_UrlRegex.IsMatch(str);
        }


        public static bool IsPhone(string str)
        {
            if (str == null) return false;
            return m_PhoneRegex.IsMatch(str);
        }

        /// <summary>
        /// Checks that a file name of MaxFileNameLength characters still fits after dir within
        /// MaxFilePathLength. With the defaults of 250 and 0, a 250-character dir passes and a
        /// 251-character one fails; with MaxFileNameLength set to 80, the limit drops to 170. Null
        /// or empty counts as fitting.
        /// </summary>
        public static bool CheckDirectoryNameLength(string dir)
        {
            if (string.IsNullOrEmpty(dir)) return true;
            if (MaxFilePathLength - dir.Length - MaxFileNameLength < 0) return false;
            return true;
        }

        public static string GetHost(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return url;
            var idx = url.IndexOf("?", StringComparison.Ordinal);
            if (idx > -1 && idx < url.Length - 1)
            {
                return url.Substring(0, idx);
            }
            return System.Web.HttpUtility.UrlDecode(url);
        }

        /// <summary>
        /// Parses the text after the first '?' into key/value pairs and URL-decodes both parts.
        /// Returns null for blank input, for a URL with no query or only a final '?', and when no
        /// pair is found.
        /// </summary>
        public static ReadOnlyDictionary<string, string> GetUriRequests(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return null;
            var idx = url.IndexOf("?", StringComparison.Ordinal);

            if (idx > -1 && idx < url.Length - 1)
            {
                // Takes everything after the '?', including any '#' fragment, which then ends up
                // in the last value.
                var queryStr = url.Substring(idx, url.Length - idx);
                queryStr = queryStr.Substring(1, queryStr.Length - 1);
                var rqs = queryStr.Split('&');
                char[] sp = {'='}; Dictionary<string, string> dict = new Dictionary<string, string>();
                string key = "";
                for (var i = 0; i < rqs.Length; ++i)
                {
                    // Splits on the first '=' only, so "y=2=3" yields key "y" and value "2=3".
                    // Empty parts are dropped, so "=v" and "k=" each leave a single element.
                    var arr = rqs[i].Split(sp, 2, StringSplitOptions.RemoveEmptyEntries);
                    // A piece without both a key and a value is treated as part of the previous
                    // value and joined back with '&': "x=1&y=a&b" gives y = "a&b". Such a piece
                    // before any key is dropped. A repeated key overwrites the earlier value, so
                    // "a=1&a=2" keeps "2".
                    if (arr.Length < 2 || string.IsNullOrWhiteSpace(arr[0]))
                    {
                        if (key.Length > 0)
                        {
                            dict[key] = dict[key] + "&" + System.Web.HttpUtility.UrlDecode(rqs[i]);
                        }
                        continue;
                    }
                    // The key is trimmed after decoding but the value is trimmed before it, so an
                    // encoded space at the end of a value survives as a space.
                    key = System.Web.HttpUtility.UrlDecode(arr[0]).Trim();
                    if (arr.Length > 1)
                        dict[key] = System.Web.HttpUtility.UrlDecode(arr[1].Trim());
                    else
                        dict[key] = string.Empty;

                }
                if (dict.Count > 0) return new ReadOnlyDictionary<string, string>(dict);
            }
            return null;
        }

        /// <summary>
        /// Takes a drive letter without the colon, such as "C", and compares "C:\" with each
        /// drive's root name, ignoring case. Returns 0 when no drive matches; reading the free
        /// space of a matching drive that is not ready throws.
        /// </summary>
        public static long GetHardDiskFreeSpace(string diskName)
        {
            long freeSpace = 0;
            diskName += ":\\";
            foreach (DriveInfo drive in DriveInfo.GetDrives())
                if (string.Equals(drive.Name, diskName, StringComparison.OrdinalIgnoreCase))
                {
                    freeSpace = drive.TotalFreeSpace;
                    break;
                }

            return freeSpace;
        }

        /// <summary>
        /// Frees an item ID list returned by ILCreateFromPathW.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ILFree", ExactSpelling = true)]
        private static extern void ILFree(IntPtr pidlList);

        [DllImport("shell32.dll", EntryPoint = "ILCreateFromPathW", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr ILCreateFromPathW(string pszPath);

        [DllImport("shell32.dll", EntryPoint = "SHOpenFolderAndSelectItems", ExactSpelling = true)]
        private static extern int SHOpenFolderAndSelectItems(IntPtr pidlList, uint cild, IntPtr children,
            uint dwFlags);

        /// <summary>
        /// Opens Explorer with the given file or folder selected. Folders use explorer.exe's
        /// /select switch, and files use the shell API; an empty or nonexistent path does nothing.
        /// </summary>
        public static void ExplorerFile(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && (File.Exists(filePath) || Directory.Exists(filePath)))
            {
                if (Directory.Exists(filePath))
                {
                    System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
                    return;
                }

                // A zero pointer means the shell could not resolve the path, and the call is
                // skipped without any error.
                var pidlList = ILCreateFromPathW(filePath);
                if (pidlList != IntPtr.Zero)
                {
                    try
                    {
                        // With zero children, the item list itself names the item to select. A
                        // failing HRESULT is raised as an exception, and the finally block still
                        // frees the list.
                        Marshal.ThrowExceptionForHR(SHOpenFolderAndSelectItems(pidlList, 0U, IntPtr.Zero, 0U));
                    }
                    finally
                    {
                        ILFree(pidlList);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves path against BaseDirectory; an absolute path is returned unchanged by
        /// Path.Combine.
        /// </summary>
        public static string GetFullPath(string path) => Path.Combine(BaseDirectory, path);

        /// <summary>
        /// Get A Temporary File Path
        /// </summary>
        public static string NewTempFilePath() => Path.Combine(CachedDirectory, System.Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Builds a path under roaming AppData: a fixed folder, then the executable's file name
        /// without extension, then each entry of paths in order. Only the parent of the final path
        /// is created, so the last part is treated as a leaf: ("logs", "a.txt") creates ...\logs
        /// and returns ...\logs\a.txt without creating the file.
        /// </summary>
        public static string CombineEnvironmentPath(Environment.SpecialFolder specialFolder, params string[] paths)
        {
            string processName = System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
            string combinedPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "peldaro", processName);
            if (paths != null)
            {
                foreach (string part in paths)
                    combinedPath = Path.Combine(combinedPath, part);
            }
            string directoryPart = Path.GetDirectoryName(combinedPath);
            if (!Directory.Exists(directoryPart))
                Directory.CreateDirectory(directoryPart);
            return combinedPath;
        }

        public static string GetAssemblyVersion(Assembly assembly, bool shortVersion = false)
        {
            if (!shortVersion)
                return assembly.GetName().Version.ToString().Split('.').Aggregate((a, b) => $"{a.PadLeft(2, '0')}.{b.PadLeft(2, '0')}");
            else
            {
                var vArr = assembly.GetName().Version.ToString().Split('.');
                return $"{(vArr[0].Length > 2 ? vArr[0].Substring(vArr[0].Length - 2, 2) : vArr[0])}.{vArr.Skip(1).Take(2).Aggregate((a, b) => $"{a.PadLeft(2, '0')}.{b.PadLeft(2, '0')}")}";
            }

        }

        /// <summary>
        /// Returns the last path segment without its extension, cut to 50 characters. An
        /// ArgumentException from Path returns an empty string quietly; any other exception goes to
        /// LogFatal, which rethrows it under a debugger.
        /// </summary>
        public static string GetFileNameWithoutExtensionFromUri(string uri)
        {
            try
            {
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(uri);
                if (fileNameWithoutExtension.Length > 50)
                    fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, 50);
                return fileNameWithoutExtension;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
            catch (Exception ex)
            {
                LogFatal(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 限制长度
        /// </summary>
        public static string LimitString(string str, int maxLength)
        {
            // Shortens long text by keeping its start and its end around "...". With maxLength 10
            // and a 20-character string, fillLen is 5, so the first 5 and the last 5 characters
            // remain and the result is 13 long, maxLength plus the three dots. Strings already
            // short enough, and any maxLength below 4, are returned unchanged.
            if (str == null || str.Length <= maxLength || maxLength < 4) return str;
            StringBuilder sb = new StringBuilder(maxLength + 3);
            var fillLen = (maxLength) / 2;
            sb.Append(str.Substring(0, fillLen));
            sb.Append("...");
            sb.Append(str.Substring((str.Length - maxLength) + fillLen, maxLength - fillLen));
            return sb.ToString();
        }

        /// <summary>
        /// Makes a file or folder name from arbitrary text. It first cuts the text to maxLength, or
        /// to MaxFileNameLength when that is positive, and then maps each character one for one, so
        /// the length never grows. Spaces become '_', the printable invalid characters get
        /// look-alike replacements and any other invalid character becomes '_'; for example "a
        /// b:c?" gives "a_b：c？".
        /// </summary>
        public static string LimitFileName(string fileName, int maxLength = 80)
        {
            if (MaxFileNameLength > 0) { maxLength = MaxFileNameLength; }

            if (fileName.Length > maxLength)
            {
                fileName = fileName.Substring(0, maxLength);
            }

            int fileNameLength = fileName?.Length ?? 0;
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder(fileNameLength);
            for (int i = 0; i < fileNameLength; ++i)
            {
                if (' ' == fileName[i])
                {
                    sb.Append('_');
                }
                else if (!invalidFileNameChars.Contains(fileName[i]))
                {
                    sb.Append(fileName[i]);
                }
                else
                {
                    // The cases cover the printable characters from Path.GetInvalidFileNameChars;
                    // the default branch catches the rest, which are control characters.
                    switch (fileName[i])
                    {
                        case '/': sb.Append('!'); break;
                        case '?': sb.Append('？'); break;
                        case ':': sb.Append('：'); break;
                        case '\\': sb.Append('、'); break;
                        case '<': sb.Append('《'); break;
                        case '>': sb.Append('》'); break;
                        case '*': sb.Append('^'); break;
                        case '|': sb.Append('#'); break;
                        case '"': sb.Append('“'); break;
                        default: sb.Append("_"); break;
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a folder path that did not exist at the moment of the check: first path\name,
        /// then name(1) through name(999), and finally a 32-character GUID name. The name goes
        /// through LimitFileName first. Nothing is created, so another caller can take the same
        /// path before it is used.
        /// </summary>
        public static string GetUniqueDirectoryPath(string path, string dirName)
        {
            string dirPath;

            dirName = LimitFileName(dirName);
            dirPath = Path.Combine(path, dirName);
            if (!Directory.Exists(dirPath)) { return dirPath; }

            for (int i = 1; i < 1000; i++)
            {
                dirPath = Path.Combine(path, $"{dirName}({i})");
                if (!Directory.Exists(dirPath)) { return dirPath; }
            }

            return Path.Combine(path, System.Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Returns path unchanged when it is empty or no file exists there. Otherwise it tries
        /// name(1).ext through name(999).ext in the same folder, so "report.txt" becomes
        /// "report(1).txt", and then falls back to a GUID name with the same extension. Only the
        /// generated names go through LimitFileName.
        /// </summary>
        public static string GetUniqueFilePath(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return path;

            var dir = Path.GetDirectoryName(path);
            var fileName = LimitFileName(Path.GetFileNameWithoutExtension(path));
            var ext = Path.GetExtension(path);
            var filePath = "";
            for (int i = 1; i < 1000; i++)
            {
                filePath = Path.Combine(dir, $"{fileName}({i}){ext}");
                if (!File.Exists(filePath)) return filePath;
            }
            return Path.Combine(dir, Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>
        /// Opens the file for shared reading, so other readers are not blocked, and closes it after
        /// hashing.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return GetMD5HashFromFile(fs);
            }
        }

        /// <summary>
        /// Hashes from the stream's current position to its end and then rewinds to the start, so
        /// the caller can reuse the stream; the stream must therefore be seekable. The result is 32
        /// uppercase hex characters.
        /// </summary>
        public static string GetMD5HashFromFile(FileStream fs)
        {
            using (var mD5CryptoServiceProvider = new MD5CryptoServiceProvider())
            {
                byte[] buffer = mD5CryptoServiceProvider.ComputeHash(fs);
                fs.Seek(0L, SeekOrigin.Begin);
                var str = new StringBuilder();
                for (int i = 0; i < buffer.Length; i++)
                {
                    str.Append(buffer[i].ToString("x2"));
                }
                return str.ToString().ToUpper();
            }
        }

        /// <summary>
        /// Converts the UTF-8 bytes to Base64, so "ab" gives "YWI=". A null input throws from
        /// GetBytes, which runs before the try.
        /// </summary>
        public static string EncodeBase64(string input)
        {
            string result = "";
            byte[] buffer = Encoding.UTF8.GetBytes(input);
            try
            {
                result = Convert.ToBase64String(buffer);
            }
            catch
            {
                result = input;
            }
            return result;
        }

        /// <summary>
        /// Reverses EncodeBase64. Text that is not valid Base64 comes back unchanged, so the result
        /// alone does not show whether decoding took place.
        /// </summary>
        public static string DecodeBase64(string input)
        {
            string result;
            try
            {
                byte[] buffer = Convert.FromBase64String(input);
                result = Encoding.UTF8.GetString(buffer);
            }
            catch
            {
                result = input;
            }
            return result;
        }

        /// <summary>
        /// False means either that no file was there or that deleting it failed for any reason; no
        /// exception leaves this method.
        /// </summary>
        public static bool DeleteFile(string filePath)
        {
            try
            {
                if (!System.IO.File.Exists(filePath)) return false;
                System.IO.File.Delete(filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder with all its contents. Returns false for a missing folder or for any
        /// failure, in which case the folder can be left partly deleted.
        /// </summary>
        public static bool DeleteDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path)) return false;
                Directory.Delete(path, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the files and then the subfolders recursively, overwriting existing files in the
        /// target. Hidden, temporary and system files are skipped, but subfolders are copied
        /// whatever their attributes.
        /// </summary>
        public static void CopyDirectory(string srcDir, string tgtDir)
        {
            DirectoryInfo srcInfo = new DirectoryInfo(srcDir);
            DirectoryInfo tgtInfo = new DirectoryInfo(tgtDir);

            //源目录和目标目录相同,则什么也不做
            if (string.Equals(srcDir, tgtDir, StringComparison.OrdinalIgnoreCase)) { return; }

            // Refuses a target inside the source, which would recurse into its own copies. The
            // trailing backslash makes the test match whole segments: copying C:\a to C:\a\b
            // throws, while C:\a to C:\ab does not.
            if (tgtInfo.FullName.StartsWith(
                (srcInfo.FullName.EndsWith("\\") ? srcInfo.FullName : (srcInfo.FullName + "\\")),
                StringComparison.CurrentCultureIgnoreCase))
            {
                throw new Exception("父目录不能拷贝到子目录！");
            }

            // The target is created before the source is checked, so a missing source still leaves
            // an empty target folder.
            if (!tgtInfo.Exists) { tgtInfo.Create(); }
            if (!srcInfo.Exists) { return; }
            if (!tgtInfo.Exists) { tgtInfo.Create(); }

            FileInfo[] fileInfos = srcInfo.GetFiles();
            FileInfo file = null;

            //文件操作
            StringBuilder pSrcFile = new StringBuilder();
            for (int i = 0; i < fileInfos.Length; i++)
            {
                // The builder is reset for each name, which is then joined as target\name.
                pSrcFile.Length = 0;
                file = fileInfos[i];
                if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden ||
                    (file.Attributes & FileAttributes.Temporary) == FileAttributes.Temporary ||
                    (file.Attributes & FileAttributes.System) == FileAttributes.System)
                {
                    continue;
                }
                File.Copy(fileInfos[i].FullName, pSrcFile.Append(tgtInfo.FullName).Append("\\").Append(file.Name).ToString(), true);
            }

            //文件夹操作
            DirectoryInfo[] dirInfos = srcInfo.GetDirectories();
            for (int j = 0; j < dirInfos.Length; j++)
            {
                pSrcFile.Length = 0;
                CopyDirectory(dirInfos[j].FullName, pSrcFile.Append(tgtInfo.FullName).Append("\\").Append(dirInfos[j].Name).ToString());
            }
        }

        /// <summary>
        /// With a debugger attached the exception is thrown here, so it shows up at once; otherwise
        /// it goes to Logger if one is set.
        /// </summary>
        public static void LogFatal(Exception ex, string title = "")
        {
            if (IsDebugMode) throw ex;

            Logger?.LogFatal(ex, title);
        }

        /// <summary>
        /// With a debugger attached the message is thrown as a plain Exception.
        /// </summary>
        public static void LogFatal(string error, string title = "")
        {
            if (IsDebugMode) throw new Exception(error);

            Logger?.LogFatal(error, title);
        }

        /// <summary>
        /// Info messages are dropped entirely while a debugger is attached.
        /// </summary>
        public static void LogInfo(string info, string title = "")
        {
            if (IsDebugMode) return;

            Logger?.LogInfo(info, title);
        }

        #region Id 计数器

        /// <summary>
        /// Last value handed out, shared by all threads; it starts at -1, so the first id uses 0.
        /// </summary>
        private static int _id = -1;

        /// <summary>
        /// Builds a short id from the local time plus a per-process counter. It joins the year as
        /// at least three lowercase hex digits, the month as one hex digit (12 gives "c"), the day
        /// plus 92 and the hour plus 93 each as one character (day 5 gives 'a'), a two-digit minute
        /// and second, and finally the counter in hex.
        /// </summary>
        public static string NewId()
        {
            int nextId = -1;
            var now = DateTime.Now;

            // When the counter reaches short.MaxValue (32767), it is set back to -1 and this call
            // writes 0 as its counter.
            if ((nextId = Interlocked.Add(ref _id, 1)) == short.MaxValue)
            {
                Interlocked.Exchange(ref _id, -1);
                return now.Year.ToString("x3") + now.Month.ToString("x1")
                    + ((char)(now.Day + 92)).ToString()
                    + ((char)(now.Hour + 93)).ToString()
                    + now.Minute.ToString("00")
                    + now.Second.ToString("00")
                    + Convert.ToString(0, 16);
            }
            return now.Year.ToString("x3") + now.Month.ToString("x1")
                + ((char)(now.Day + 92)).ToString()
                + ((char)(now.Hour + 93)).ToString()
                + now.Minute.ToString("00")
                + now.Second.ToString("00")
                + Convert.ToString(nextId, 16);
        }

        #endregion

        /// <summary>
        /// Builds a pack-style path such as "/Foo;component/x.xaml". A full assembly name like
        /// "Foo, Version=..." is cut at the first comma, and without a name this library's assembly
        /// name is used.
        /// </summary>
        public static Uri MakePackUri(string relativeFile, string assemblyName = null)
        {
            StringBuilder uriPath = new StringBuilder();
            if (assemblyName != null)
            {
                if (assemblyName.Contains(","))
                {
                    assemblyName = assemblyName.Split(',')[0];
                }
                uriPath.Append("/").Append(assemblyName).Append(";component/").Append(relativeFile);
            }
            else
            {
                uriPath.Append("/NortaRix.Lib.WPF").Append(";component/").Append(relativeFile);
            }
            return new Uri(uriPath.ToString(), UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// The CLSID is passed without braces, so "X" is looked up as CLSID\{X} under
        /// HKEY_CLASSES_ROOT; the class counts as registered when that key exists, whatever it
        /// contains.
        /// </summary>
        public static bool IsComRegistered(string clsid)
        {
            bool registered = false;
            string regPath = string.Format("CLSID\\{{{0}}}", clsid);
            using (var key = Registry.ClassesRoot.OpenSubKey(regPath))
            {
                if (key != null)
                {
                    registered = true;
                }
                return registered;
            }
        }

        /// <summary>
        /// Runs regsvr32 silently on the file and blocks until it exits; exit code 0 counts as
        /// success. Returns false for a missing file or when no process was started.
        /// </summary>
        public static bool Register(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return false;
            bool isSuccess = false;
            var param = "\"" + filePath + "\"";
            var process = Process.Start("regsvr32", param + " /s");
            process?.WaitForExit();
            if (process != null && process.HasExited)
            {
                isSuccess = process.ExitCode == 0;
            }
            return isSuccess;
        }

        /// <summary>
        /// 获取枚举的Des描述，不存在则返回string.Empty
        /// </summary>
        public static string GetEnumDes(Enum en)
        {
            // Looks up the enum member by the value's name. A value that has no single name, such
            // as a flag combination shown as "A, B", finds no member and yields an empty string.
            var memInfos = en.GetType().GetMember(en.ToString());
            if (memInfos?.Length > 0)
            {
                var desType = typeof(DescriptionAttribute);
                var attrs = memInfos[0].GetCustomAttributes(desType, false);
                if (attrs?.Length > 0)
                    return ((DescriptionAttribute)attrs[0]).Description;
            }

            return string.Empty;
        }



        /// <summary>
        /// 获取枚举的Des描述，不存在则为empty
        /// </summary>
        public static List<KeyValuePair<Enum, string>> GetAllEnumDes(Enum en)
        {
            // Returns one pair per declared name, in the order Enum.GetNames gives, which is by
            // underlying value. Names without a DescriptionAttribute get an empty string, and
            // aliases that share a value each get their own entry.
            var enType = en.GetType();
            var names = Enum.GetNames(enType);
            var kvs = new List<KeyValuePair<Enum, string>>(names.Length);
            foreach (var name in names)
            {
                var memInfos = enType.GetMember(name);
                if (memInfos?.Length > 0)
                {
                    var desType = typeof(DescriptionAttribute);
                    var attrs = memInfos[0].GetCustomAttributes(desType, false);
                    if (attrs?.Length > 0)
                        kvs.Add(new KeyValuePair<Enum, string>((Enum)Enum.Parse(enType, name), ((DescriptionAttribute)attrs[0]).Description));
                    else
                        kvs.Add(new KeyValuePair<Enum, string>((Enum)Enum.Parse(enType, name), ""));
                }
                else
                    kvs.Add(new KeyValuePair<Enum, string>((Enum)Enum.Parse(enType, name), ""));
            }
            return kvs;
        }


        /// <summary>
        /// Returns the attributes of type T declared directly on the first member with that name;
        /// inherited attributes are left out. As an iterator, it runs only when enumerated, so the
        /// error for a missing member appears then and not at the call.
        /// </summary>
        public static IEnumerable<T> GetMemberCustomAttributes<T>(Type type, string memberName)
        {
            var member = type.GetMember(memberName)[0];
            foreach (var att in member.GetCustomAttributes(typeof(T), false))
            {
                yield return (T)att;
            }
        }


        /// <summary>
        /// Works like GetMemberCustomAttributes but for a public property; GetProperty returns null
        /// for an unknown name, so the failure shows up during enumeration.
        /// </summary>
        public static IEnumerable<T> GetPropertyCustomAttributes<T>(Type type, string propertyName)
        {
            var property = type.GetProperty(propertyName);
            foreach (var att in property.GetCustomAttributes(typeof(T), false))
            {
                yield return (T)att;
            }
        }

        /// <summary>
        /// Lazily casts each attribute of type T found on the member; inherited attributes are not
        /// included.
        /// </summary>
        public static IEnumerable<T> GetCustomAttributes<T>(MemberInfo member)
        {
            foreach (var att in member.GetCustomAttributes(typeof(T), false))
            {
                yield return (T)att;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T>(PropertyInfo property)
        {
            foreach (var att in property.GetCustomAttributes(typeof(T), false))
            {
                yield return (T)att;
            }
        }

        /// <summary>
        /// Tries to open the file with no sharing at all and closes it right away, so the answer is
        /// only valid for that moment.
        /// </summary>
        public static bool IsFileInUse(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return false;
            bool inUse = true;
            FileStream fs = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                inUse = false;
            }
            catch (Exception ex)
            {
                // Only a file that exists and cannot be opened exclusively is in use; a missing
                // path or denied access is not.
                inUse = ex is IOException && !(ex is FileNotFoundException) && !(ex is DirectoryNotFoundException);
            }
            finally
            {
                fs?.Dispose();
            }
            return inUse;
        }

        /// <summary>
        /// Splits the int as 0xAARRGGBB. The right shift keeps the sign, so the &amp; 0xFF mask is
        /// what keeps A correct for negative values: -1 gives 255 for every channel.
        /// </summary>
        public static Color Int2ARGBColor(int colorVlue)
        {
            return new Color()
            {
                A = (byte)((colorVlue >> 24) & 0xFF),
                R = (byte)((colorVlue >> 16) & 0xFF),
                G = (byte)((colorVlue >> 8) & 0xFF),
                B = (byte)((colorVlue) & 0xFF)
            };
        }

        /// <summary>
        /// Inverse of Int2ARGBColor. Any alpha of 128 or more sets the sign bit, so opaque colours
        /// come out negative; opaque white gives -1.
        /// </summary>
        public static int ARGBColor2Int(Color color)
        {
            return ((color.A << 24) + (color.R << 16) + (color.G << 8) + color.B);
        }

        /// <summary>
        /// Decides from the file's first bytes only, not from its extension; a file that cannot be
        /// read counts as not being a picture.
        /// </summary>
        public static bool IsPicture(string filePath)
        {
            return GetImageFormat(filePath) != null;
        }

        public static bool IsPicture(FileStream fs)
        {
            return GetImageFormat(fs) != null;
        }

        /// <summary>
        /// Reads the first two bytes from the stream's current position and joins their decimal
        /// values into a string that is matched against known signatures. The reader leaves the
        /// stream open, and the stream is rewound to 0 afterwards. Streams shorter than 3 bytes,
        /// and any read error, give null.
        /// </summary>
        private static System.Drawing.Imaging.ImageFormat GetImageFormat(FileStream fs)
        {
            try
            {
                if (fs.Length < 3) return null;
                using (BinaryReader r = new BinaryReader(fs, Encoding.Default, true))
                {
                    string fileType = r.ReadByte().ToString();
                    //读取两次是因为高低位的原因
                    fileType += r.ReadByte().ToString();
                    //下面就是验证代码
                    fs.Seek(0, SeekOrigin.Begin);
                    switch (fileType)
                    {
                        case "255216":
                            return System.Drawing.Imaging.ImageFormat.Jpeg;
                        case "7173":
                            return System.Drawing.Imaging.ImageFormat.Gif;
                        case "13780":
                            return System.Drawing.Imaging.ImageFormat.Png;
                        case "6677":
                            return System.Drawing.Imaging.ImageFormat.Bmp;
                        default:
                            return null;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the file for shared reading; a missing or locked file gives null, just like an
        /// unknown format.
        /// </summary>
        public static System.Drawing.Imaging.ImageFormat GetImageFormat(string filePath)
        {
            try
            {
                using (var fs = new System.IO.FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return GetImageFormat(fs);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// For WPF objects, it detaches and removes the attached Interactivity behaviors, and then
        /// it disposes the object if it implements IDisposable. Null is ignored.
        /// </summary>
        public static void Dispose(object obj)
        {
            if (obj == null) return;
            DependencyObject dependencyObject = obj as DependencyObject;
            if (dependencyObject != null)
            {
                var behaviors = Interaction.GetBehaviors(dependencyObject);
                behaviors?.Detach();
                if (behaviors != null)
                {
                    behaviors.Clear();
                }

            }

            IDisposable disObj = obj as IDisposable;
            if (disObj != null)
            {
                disObj.Dispose();
            }
        }

        /// <summary>
        /// Loads the image and, when its longer side exceeds maxImageSize, returns a scaled copy
        /// whose longer side equals maxImageSize, keeping the aspect ratio and truncating the other
        /// side: 1600x900 with 800 gives 800x450. The original is disposed in that case; otherwise
        /// the loaded bitmap itself is returned, and the caller must dispose whichever one it gets.
        /// A value of zero or below turns scaling off.
        /// </summary>
        public static System.Drawing.Bitmap GetThumbnailBitmap(string fileName, int maxImageSize = 800)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(fileName);
            if (maxImageSize > 0)
            {
                if (bitmap.Width > maxImageSize || bitmap.Height > maxImageSize)
                {

                    using (bitmap)
                    {
                        var w = bitmap.Width;
                        var h = bitmap.Height;
                        var max = Math.Max(bitmap.Width, bitmap.Height);
                        // A square image takes this first branch.
                        if (max == bitmap.Width)
                        {
                            w = Math.Min(maxImageSize, bitmap.Width);
                            h = (int)(w * ((bitmap.Height) * 1.0 / bitmap.Width));
                        }
                        else if (max == bitmap.Height)
                        {
                            h = Math.Min(maxImageSize, bitmap.Height);
                            w = (int)(h * ((bitmap.Width) * 1.0 / bitmap.Height));
                        }
                        return new System.Drawing.Bitmap(bitmap, w, h);
                    }
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Always encodes as PNG, whatever the extension of savePath, and passes level as the
        /// Quality parameter.
        /// </summary>
        public static void SaveFile(System.Drawing.Bitmap bitmap, string savePath, int level)
        {
            //图像文件编码
            System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/png");
            //压缩质量的参数
            System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
            using (var myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1))
            {
                using (var myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(myEncoder, (long)level))
                {
                    myEncoderParameters.Param[0] = myEncoderParameter;
                    bitmap.Save(savePath, myImageCodecInfo, myEncoderParameters);
                }
            }
        }

        /// <summary>
        /// Searches the installed GDI+ encoders one by one for an exact MIME type match; returns
        /// null when none matches.
        /// </summary>
        internal static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// Checks that data is well-formed multibyte text by counting the leading 1 bits of each
        /// lead byte. 0xE4 is 1110xxxx, so charByteCounter becomes 3, and two bytes of the form
        /// 10xxxxxx must follow, each one lowering the count. ASCII and empty arrays count as
        /// valid, sequences of up to 6 bytes are accepted, and a sequence cut off at the end fails.
        /// </summary>
        public static bool IsUTF8Bytes(byte[] data)
        {
            int charByteCounter = 1;
            foreach (byte curByte in data)
            {
                byte current = curByte;
                if (charByteCounter == 1)
                {
                    if (current >= 0x80)
                    {
                        // Each left shift brings the next bit into the top position, and each 1
                        // found adds one expected byte. A lone continuation byte (10xxxxxx) stops
                        // at once, leaves the count at 1 and is rejected.
                        while (((current <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if ((current & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            if (charByteCounter > 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Guesses a file's text encoding after reading the whole file into memory. Valid UTF-8,
        /// which includes plain ASCII, or a UTF-8 byte order mark wins first; then the first three
        /// bytes are compared with fixed patterns for big- and little-endian UTF-16. An empty file,
        /// no match or any error, including a non-UTF-8 file shorter than three bytes, gives
        /// Encoding.Default.
        /// </summary>
        public static System.Text.Encoding GetEncoding(string filePath)
        {
            try
            {
                using (FileStream fs = System.IO.File.OpenRead(filePath))
                {
                    byte[] bUnicode = new byte[] { 0xFF, 0xFE, 0x41 };
                    byte[] bBigEndian = new byte[] { 0xFE, 0xFF, 00 };
                    byte[] bUTF8 = new byte[] { 0xEF, 0xBB, 0xBF };
                    System.Text.Encoding r = Encoding.Default;
                    using (BinaryReader br = new BinaryReader(fs, Encoding.Default))
                    {
                        // The length is cast to int, so the whole file must fit into one array.
                        int readCount = (int)fs.Length;

                        if (readCount > 0)
                        {
                            byte[] file = br.ReadBytes(readCount);
                            if (LibHelper.IsUTF8Bytes(file) ||
                                (file[0] == bUTF8[0] && file[1] == bUTF8[1] && file[2] == bUTF8[2]))
                            {
                                r = Encoding.UTF8;
                            }
                            else if (file[0] == bBigEndian[0] && file[1] == bBigEndian[1] &&
                                     file[2] == bBigEndian[2])
                            {
                                r = Encoding.BigEndianUnicode;
                            }
                            else if (file[0] == bUnicode[0] && file[1] == bUnicode[1] && file[2] == bUnicode[2])
                            {
                                r = Encoding.Unicode;
                            }
                            file = null;
                        }
                    }
                    return r;
                }
            }
            catch (Exception)
            {
                return Encoding.Default;
            }
        }

        /// <summary>
        /// Adds up file sizes recursively through all subfolders. A path that is not a folder is
        /// passed to FileSize as a file.
        /// </summary>
        public static long GetDirectoryLength(string dirPath)
        {
            long length = 0;
            if (!Directory.Exists(dirPath))
            {
                return FileSize(dirPath);
            }
            DirectoryInfo di = new DirectoryInfo(dirPath);
            foreach (FileInfo fi in di.GetFiles())
            {
                length += fi.Length;
            }
            DirectoryInfo[] dis = di.GetDirectories();
            if (dis.Length > 0)
            {

                for (int i = 0; i < dis.Length; i++)
                {

                    length += GetDirectoryLength(dis[i].FullName);
                }
            }
            return length;
        }

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException when no file exists at filePath.
        /// </summary>
        public static long FileSize(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            return fileInfo.Length;
        }

        /// <summary>
        /// Returns false for a missing folder. Both explicit and inherited rules are read, with
        /// identities as SIDs so they can be compared with the token's user and groups.
        /// </summary>
        public static bool HasDirectoryWritePermission(string dirPath)
        {
            if (!Directory.Exists(dirPath)) return false;
            // Rules for the user or any of the user's groups count; any rule that covers WriteData
            // (Write, Modify, FullControl) is a write rule, and a Deny rule wins over an Allow.
            using (var currentUser = WindowsIdentity.GetCurrent())
            {
                var rules = Directory.GetAccessControl(dirPath)
                    .GetAccessRules(true, true, typeof(SecurityIdentifier))
                    .OfType<FileSystemAccessRule>()
                    .Where(i => (i.IdentityReference.Equals(currentUser.User) || currentUser.Groups.Contains(i.IdentityReference)) && (i.FileSystemRights & FileSystemRights.WriteData) != 0)
                    .ToList();
                return rules.Any(i => i.AccessControlType == AccessControlType.Allow) && !rules.Any(i => i.AccessControlType == AccessControlType.Deny);
            }
        }

        /// <summary>
        /// Swaps two entries in place; equal or negative indices leave the list unchanged.
        /// </summary>
        public static void Swap<T>(IList<T> collection, int index1, int index2)
        {
            if (index1 == index2 || index1 < 0 || index2 < 0) return;
            var temp = collection[index2];
            collection[index2] = collection[index1];
            collection[index1] = temp;
        }

        /// <summary>
        /// Swaps the first occurrences of the two items; if either one is absent, nothing changes.
        /// </summary>
        public static void Swap<T>(IList<T> collection, T item1, T item2)
        {
            var index1 = collection.IndexOf(item1);
            if (index1 < 0) return;
            var index2 = collection.IndexOf(item2);
            if (index2 < 0) return;
            Swap(collection, index1, index2);
        }

        /// <summary>
        /// Accepts forward or back slashes. A path starting with two slashes must form a
        /// \\server\share root; otherwise the second character must be ':', so "C:" and "C:\x" pass
        /// while "\x" and "x" fail.
        /// </summary>
        public static bool IsAbsolutePath(string path)
        {
            if (path == null) { return false; }

            path = path.Replace('/', '\\');

            if (path.Length < 2) { return false; }

            if (path.Substring(0, 2) == "\\\\") { return IsUncPath(path); }

            return path.Substring(1, 1) == ":" && IsDriveLetterPath(path);
        }

        /// <summary>
        /// True when the path, with its slashes turned into backslashes, starts with \\ and
        /// GetShare finds both a server name and a share name.
        /// </summary>
        public static bool IsUncPath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) { return false; }

            return ConvertForwardSlashsToBackSlashs(filePath).StartsWith(@"\\") && !string.IsNullOrEmpty(GetShare(filePath));
        }

        private static string ConvertBackSlashsToForwardSlashs(string text)
        {
            if (text != null) { return text.Replace(@"\", @"/"); }

            return null;
        }

        private static string ConvertForwardSlashsToBackSlashs(string text)
        {
            if (text != null) { return text.Replace(@"/", @"\"); }

            return null;
        }

        /// <summary>
        /// Extracts the \\server\share root by walking three segments: up to the first double
        /// backslash, then the server up to the next backslash, then the share up to the following
        /// backslash or the end. "\\srv\share\dir" gives "\\srv\share". An empty server or share
        /// name, or "\\srv" with no share, gives an empty string, and an empty path is returned as
        /// is.
        /// </summary>
        public static string GetShare(string path)
        {
            if (string.IsNullOrEmpty(path)) { return path; }

            string currentPath = path;

            int index = currentPath.IndexOf(@"\\");
            if (index < 0) { return string.Empty; }
            string result = currentPath.Substring(0, index + @"\\".Length);
            currentPath = currentPath.Remove(0, index + @"\\".Length);

            index = currentPath.IndexOf(@"\");
            if (index <= 0) { return string.Empty; }

            result += currentPath.Substring(0, index + 1);
            currentPath = currentPath.Remove(0, index + 1);

            index = currentPath.IndexOf(@"\");
            if (index < 0) { index = currentPath.Length; }
            else if (index == 0) { return string.Empty; }

            result += currentPath.Substring(0, index);

            // Catches an empty share name: "\\srv\" leaves a result that ends in a backslash.
            if (result[result.Length - 1] == @"\"[0]) { return String.Empty; }

            return result;
        }

        /// <summary>
        ///  Is Drive Letter e.g. C:\...
        /// </summary>
        public static bool IsDriveLetterPath(string filePath)
        {
            // Only checks that the first ':' sits at index 1; the letter itself is not checked.
            if (string.IsNullOrEmpty(filePath)) { return false; }

            return filePath.IndexOf(@":") == 1;
        }

        public static string ConvertFileUrlToFilePath(string fileUrl)
        {
            string filePath;

            if (fileUrl.IndexOf(@"file:///") == 0)
            {
                filePath = UrlDecode(fileUrl.Substring(@"file:///".Length), Encoding.UTF8);
            }
            else if (fileUrl.IndexOf(@"file://") == 0)
            {
                filePath = UrlDecode(fileUrl.Substring(@"file://".Length), Encoding.UTF8);
                filePath = @"\\" + filePath;
            }
            else
            {
                filePath = UrlDecode(fileUrl, Encoding.UTF8);
            }

            filePath = filePath.Replace("/", "\\");
            return filePath;
        }

        /// <summary>
        /// Decodes the %XX, %uXXXX and '+' forms. Consecutive %XX bytes are collected and decoded
        /// together through e, so a multi-byte sequence forms one character; %uXXXX appends one
        /// UTF-16 unit directly, and '+' becomes a space. Text with neither '%' nor '+' is returned
        /// unchanged, and bad hex digits throw FormatException.
        /// </summary>
        private static string UrlDecode(string s, Encoding e)
        {
            if (s == null) { return (null); }

            if (s.IndexOf('%') == -1 && s.IndexOf('+') == -1) { return (s); }

            if (e == null) { e = Encoding.UTF8; }

            StringBuilder output = new StringBuilder();
            long len = s.Length;

            using (MemoryStream bytes = new MemoryStream())
            {
                for (int i = 0; i < len; i++)
                {
                    // A '%' in one of the last two positions has no room for two hex digits and is
                    // copied as it is, so "a%2" stays "a%2".
                    if (s[i] == '%' && i + 2 < len)
                    {
                        if (s[i + 1] == 'u' && i + 5 < len)
                        {
                            // Pending bytes are decoded first, so the characters stay in their
                            // original order.
                            if (bytes.Length > 0)
                            {
                                output.Append(getChars(bytes, e));
                                bytes.SetLength(0);
                            }
                            output.Append((char)Int32.Parse(s.Substring(i + 2, 4), NumberStyles.HexNumber));
                            i += 5;
                        }
                        else
                        {
                            bytes.WriteByte((byte)Int32.Parse(s.Substring(i + 1, 2), NumberStyles.HexNumber));
                            i += 2;
                        }
                        continue;
                    }

                    // A literal character ends any run of bytes, and that run is decoded before
                    // the character is appended.
                    if (bytes.Length > 0)
                    {
                        output.Append(getChars(bytes, e));
                        bytes.SetLength(0);
                    }

                    if (s[i] == '+')
                    {
                        output.Append(' ');
                    }
                    else
                    {
                        output.Append(s[i]);
                    }
                }

                if (bytes.Length > 0)
                {
                    output.Append(getChars(bytes, e));
                }

                return (output.ToString());
            }
        }

        /// <summary>
        /// GetBuffer avoids a copy; only the first Length bytes are valid, because the buffer can
        /// be larger.
        /// </summary>
        private static char[] getChars(MemoryStream b, Encoding e)
        {
            return e.GetChars(b.GetBuffer(), 0, (int)b.Length);
        }

        /// <summary>
        /// Replaces the contents of output with the UTF-8 text, encrypted by Rijndael with its
        /// default settings. The first 32 bytes of the space-padded key string form a 256-bit
        /// cipher key, and a fixed 16-byte array is the IV. Disposing the CryptoStream also closes
        /// output, so the stream cannot be used afterwards.
        /// </summary>
        public static void AESEncryptFile(FileStream output, string data, string key)
        {
            // Truncating first means a shorter result leaves no old bytes behind, and it also puts
            // the position at 0.
            output.SetLength(0);
            output.Seek(0, SeekOrigin.Current);
            using (var rDel = System.Security.Cryptography.Rijndael.Create())
            {
                byte[] iv = new byte[32];
                // The key is padded to 32 characters before encoding, so "abc" becomes "abc"
                // followed by 29 spaces, and keys whose first 32 UTF-8 bytes match give the same
                // cipher key. A null key throws here.
                Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(iv.Length)), iv, iv.Length);
                byte[] keyArray = new byte[16];
                Array.Copy(new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, }, keyArray, keyArray.Length);

                byte[] toEncryptArray = Encoding.UTF8.GetBytes(data ?? string.Empty);

                using (CryptoStream cStream = new CryptoStream(output, rDel.CreateEncryptor(iv, keyArray), CryptoStreamMode.Write))
                {
                    cStream.Write(toEncryptArray, 0, toEncryptArray.Length);
                    // Writes the final padded block; without this call the last partial block
                    // would be lost.
                    cStream.FlushFinalBlock();
                }
            }
        }

        /// <summary>
        /// Decrypts what AESEncryptFile wrote, reading from the stream's current position to its
        /// end, and returns the UTF-8 text. The same key string must be used, and the input stream
        /// is closed when the CryptoStream is disposed.
        /// </summary>
        public static string AESDecryptFile(FileStream input, string key)
        {
            using (var rDel = System.Security.Cryptography.Rijndael.Create())
            {
                byte[] iv = new byte[32];
                Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(iv.Length)), iv, iv.Length);
                byte[] keyArray = new byte[16];
                Array.Copy(new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, }, keyArray, keyArray.Length);
                using (var result = new MemoryStream())
                {
                    using (CryptoStream cStream = new CryptoStream(input, rDel.CreateDecryptor(iv, keyArray), CryptoStreamMode.Read))
                    {
                        // Reads in 1024-byte chunks until the decryptor reports the end of the
                        // data.
                        byte[] resultArray = new byte[1024];
                        var len = 0;
                        while ((len = cStream.Read(resultArray, 0, resultArray.Length)) > 0)
                        {
                            result.Write(resultArray, 0, len);
                        }
                        return Encoding.UTF8.GetString(result.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Encrypts the UTF-8 text with the same key scheme as AESEncryptFile but with a different
        /// fixed IV, so AESDecryptFile cannot read its output. The result is Base64. Null data is
        /// encrypted as empty text, which gives one padding block of 16 bytes, or 24 Base64
        /// characters.
        /// </summary>
        public static string AESEncrypt(string data, string key)
        {
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(data ?? string.Empty);
            byte[] iv = new byte[32];
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(iv.Length)), iv, iv.Length);
            byte[] keyArray = new byte[16];
            Array.Copy(new byte[] { 0x0f, 0x0e, 0x0d, 0x0c, 0x0b, 0x0a, 0x09, 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01, 0x00 }, keyArray, keyArray.Length);
            byte[] anArray;
            using (var rDel = System.Security.Cryptography.Rijndael.Create())
            {
                using (var mStream = new MemoryStream())
                {
                    using (CryptoStream cStream = new CryptoStream(mStream, rDel.CreateEncryptor(iv, keyArray), CryptoStreamMode.Write))
                    {
                        cStream.Write(toEncryptArray, 0, toEncryptArray.Length);
                        cStream.FlushFinalBlock();
                        // Read after FlushFinalBlock, so the final block is included.
                        anArray = mStream.ToArray();
                    }
                }
            }
            return Convert.ToBase64String(anArray);
        }

        /// <summary>
        /// Reverses AESEncrypt with the same key string; malformed Base64 throws FormatException
        /// from FromBase64String.
        /// </summary>
        public static string AESDecrypt(string data, string key)
        {
            byte[] toEncryptArray = Convert.FromBase64String(data ?? string.Empty);
            byte[] iv = new byte[32];
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(iv.Length)), iv, iv.Length);
            byte[] keyArray = new byte[16];
            Array.Copy(new byte[] { 0x0f, 0x0e, 0x0d, 0x0c, 0x0b, 0x0a, 0x09, 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01, 0x00 }, keyArray, keyArray.Length);
            byte[] anArray = null;
            using (var rDel = System.Security.Cryptography.Rijndael.Create())
            {
                using (var mStream = new MemoryStream(toEncryptArray))
                {
                    using (CryptoStream cStream = new CryptoStream(mStream, rDel.CreateDecryptor(iv, keyArray), CryptoStreamMode.Read))
                    {
                        using (MemoryStream msStream = new MemoryStream())
                        {
                            byte[] resultArray = new byte[1024];
                            var len = 0;
                            while ((len = cStream.Read(resultArray, 0, resultArray.Length)) > 0)
                            {
                                msStream.Write(resultArray, 0, len);
                            }
                            anArray = msStream.ToArray();
                        }
                    }
                }
            }
            return Encoding.UTF8.GetString(anArray);
        }


        /// <summary>
        /// Opens a web address with the shell's default handler and reports whether a launch was
        /// attempted. Only absolute http and https addresses get that far; anything else returns
        /// false.
        /// </summary>
        public static bool OpenUrlInBrowser(string url)
        {
            url = url?.Trim();
            if (string.IsNullOrEmpty(url) || !IsUrl(url)) return false;
            // IsUrl also matches text that only contains an address, so the whole string must be
            // an absolute http or https address before it is handed to the shell.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) return false;

            try
            {
                Process.Start(url);
                return true;
            }
            catch (Exception)
            {
                // When the shell launch fails, the registered open command for the scheme is read
                // from HKEY_CLASSES_ROOT. Its last eight characters are dropped, and the rest is
                // started as the program with the URL as its argument; if no command is
                // registered, the method returns false.
                string regKey = url.StartsWith("https", StringComparison.OrdinalIgnoreCase)
                    ? @"https\shell\open\command\"
                    : @"http\shell\open\command\";

                using (var key = Registry.ClassesRoot.OpenSubKey(regKey))
                {
                    string s = key?.GetValue("")?.ToString();
                    if (s == null) return false;
                    Process.Start(s.Substring(0, s.Length - 8), url);
                }
                return true;
            }
        }
        #endregion
    }
}
