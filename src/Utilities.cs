using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Kofax.Eclipse.Base;
using Kofax.Eclipse.MainForm;
using Microsoft.Win32;

namespace GALRANIA.Common {
    //! Utilities.
    internal class Utilities {
        //! Special Name.
        internal enum SpecialName {
            //! App Profile name.
            ExpressAppProfileName,
            //! Express data directory.
            ExpressDataDirectory,
            //! Express connectors directory.
            ExpressConnectorsDirectory,
            //! Express exporters directory.
            ExpressExportersDirectory,
            //! Express themes directory.
            ExpressThemesDirectory,
            //! Connector data directory.
            ConnectorDataDirectory,
            //! Connector file name.
            ConnectorDataFileName,
            //! Export log directory.
            ExportLogDirectory,
            //! Export temporary directory.
            ExportTempDirectory,
            //! Setup temporary directory.
            SetupTempDirectory,
            //! My Documents
            MyDocuments,
            //! Short path name.
            ShortPathName
        }

        //! Clipboard title.
        private const string  ClipboardTitle = "DorreNia - Express Export Connector";

        //! Prefix of the shared export keys.
        private const string  CbExport = "CB_Export";

        //! Express versions.
        internal const string ExpressVersions = "3.1 or 3.2";

        //! Get full path with only 8 chars file names and 3 chars file extensions.
        /*!
          <param name='lpszLongPath'>Long file name.</param>
          <param name='lpszShortPath'>Buffer.</param>
          <param name='cchBuffer'>Buffer capacity.</param>
          <return>Short file name.</return>
        */
        [DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
        static extern int GetShortPathName(
            String  lpszLongPath,
            StringBuilder  lpszShortPath,
            int  cchBuffer
            );

        //! Set window position.
        /*!
          <param name='hWnd'>Window handle.</param>
          <param name='hWndInsertAfter'>Handle of window to insert before.</param>
          <param name=X'>X coordinate.</param>
          <param name=Y'>Y coordinate.</param>
          <param name='cx'>Width of window.</param>
          <param name='cy'>Height of window.</param>
          <param name='uFlags'>SWP_ flags.</param>
          <return>Success.</return>
        */
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(
            IntPtr  hWnd,  // handle to window
            IntPtr  hWndInsertAfter,  // placement-order handle
            int  X,  // horizontal position
            int  Y,  // vertical position
            int  cx,  // width
            int  cy,  // height
            uint  uFlags  // window-positioning options
            );

        //! Set the foreground window to top-most of the Z order.
        /*!
          <param name='hWnd'>The window.</param>
          <return>Success.</return>
        */
        [DllImport("user32.dll")]
        [return : MarshalAs(UnmanagedType.Bool)]
        static extern bool SetForegroundWindow(
            IntPtr  hWnd  // window to activate
            );

        //! Get a special name.
        /*!
          <param name='folder'>The special name.</param>
          <param name='param'>Extra parameters, specific to format requested.</param>
          <return>The file name, may or may not exist.</return>
        */
        internal static string  GetSpecialName(SpecialName  folder,
                                               String  param)
        {
            switch (folder) {
            case SpecialName.ExpressAppProfileName:
                return Path.Combine(
                    GetSpecialName(SpecialName.ExpressDataDirectory, ""),
                    "App.AppProfile");

            case SpecialName.ExpressDataDirectory:
                // Depends on ExpressVer, so this throws when Kofax Express is not installed.
                return Path.Combine(
                    Environment.GetFolderPath(
                        Environment.SpecialFolder.CommonApplicationData),
                    @"Kofax\Kofax Express " + ExpressVer());

            case SpecialName.ExpressConnectorsDirectory:
                return Path.Combine(Application.StartupPath,
                                    "ExportConnectors");

            case SpecialName.ExpressExportersDirectory:
                return Path.Combine(Application.StartupPath,
                                    "Exporters");

            case SpecialName.ExpressThemesDirectory:
                return Path.Combine(Path.Combine(Application.StartupPath,
                                                 "Themes"),
                                    param);

            case SpecialName.ConnectorDataDirectory:
            {
                // Separate the connectors into their own directories.
                return Path.Combine(Path.Combine(
                                        Environment.GetFolderPath(
                                            Environment.SpecialFolder.CommonApplicationData),
                                        @"DorreNia\Express\ExportConnectors"),
                                    param);
            }

            case SpecialName.ConnectorDataFileName:
            {
                string  path = Path.Combine(
                    GetSpecialName(SpecialName.ConnectorDataDirectory, param),
                    String.Format("{0}.CBConnector", param));

                // Only the directory is created, not the file. For param "X" the name is
                // ...\ExportConnectors\X\X.CBConnector.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                return path;
            }

            case SpecialName.ExportLogDirectory:
            {
                // Separate the connectors into their own directories.
                string dir = Path.Combine(
                    GetSpecialName(SpecialName.ConnectorDataDirectory, param),
                    "Log");
                Directory.CreateDirectory(dir);
                return dir;
            }

            case SpecialName.ExportTempDirectory:
            {
                string dir = Path.Combine(Path.Combine(
                                              Path.GetTempPath(),
                                              @"DorreNia\Express\ExportConnectors"),
                                          param);
                Directory.CreateDirectory(dir);
                return dir;
            }

            case SpecialName.SetupTempDirectory:
            {
                // Connector defined path.
                String path;

                // A fresh GUID directory is drawn until one does not exist, so each call gets its
                // own new directory.
                do {
                    path = Path.Combine(Path.Combine(Path.Combine(Path.GetTempPath(),
                                                                  @"DorreNia\Kofax\SetupConnectors"),
                                                     param),
                                        Guid.NewGuid().ToString());
                }
                while (Directory.Exists(path));

                Directory.CreateDirectory(path);
                return path;
            }

            case SpecialName.MyDocuments:
            {
                string my = Environment.GetFolderPath(
                    Environment.SpecialFolder.Personal);
                Directory.CreateDirectory(my);
                return my;
            }

            case SpecialName.ShortPathName:
            {
                // Paths of three characters or fewer, such as a drive root, are returned
                // unchanged.
                if (3 >= param.Length) {
                    return param;
                }

                StringBuilder buffer = new StringBuilder(256);
                // SetLastError lets Win32Exception pick up the failure reason, for example a path
                // that does not exist.
                if (0 == Utilities.GetShortPathName(param, buffer, buffer.Capacity)) {
                    throw new System.ComponentModel.Win32Exception();
                }

                return buffer.ToString();
            }
            }

            // Reached only for enum values that have no case above.
            throw new ArgumentException("GetSpecialName " + folder + ".");
        }

        //! Put settings on the clip-board as text.
        /*!
          <param name='text'>The text to clip-board.</param>
        */
        public static void ToClipboard(String  text)
        {
            try {
                // Empty text is skipped because Clipboard.SetText rejects it. Other failures are
                // shown to the user, not thrown.
                if (0 < text.Length) {
                    Clipboard.SetText(text);
                }
            }
            catch (Exception e) {
                XtraMessageBox.Show(e.Message);
            }
        }

        //! Put settings on the clip-board as text.
        /*!
          <param name='settings'>The object to copy to clip-board.</param>
        */
        public static void ToClipboard(ISerializable  settings)
        {
            ToClipboard(Serialize(settings, false));
        }

        //! Serialize settings to clipboard text.
        /*!
          <param name='settings'>The object to copy to clip-board.</param>
          <param name='headerOnly'>Write header only.</param>
          <return>The string to put in the clipboard.</return>
        */
        static string  Serialize(
            ISerializable  settings,
            bool  headerOnly)
        {
            using (MemoryStream stream = new MemoryStream()) {
                using (Serializer serializer = new Serializer(stream)) {
                    serializer.Write("=========================");
                    serializer.Write(ClipboardTitle);
                    serializer.Write(settings.Label);
                    serializer.Write(settings.TypeId);

                    // Header-only output is used by FromClipboard to locate where the settings
                    // data begins.
                    if (!headerOnly) {
                        settings.Serialize(serializer);
                        serializer.Write("=========================");
                    }

                    // The stream is rewound so the reader sees everything written. The text is
                    // read before the serializer is disposed.
                    stream.Position = 0;
                    StreamReader  reader = new StreamReader(stream);
                    return reader.ReadToEnd();
                }
            }
        }

        //! Take text off the clip-board into an object.
        /*!
          <returns>Object from clip-board, or null if the data is missing.</returns>
          <param name='settings'>Settings object to serialize data into.</param>
        */
        public static ISerializable  FromClipboard(
            ISerializable  settings)
        {
            string  input = FromClipboard();

            // The title check is a cheap filter. Text without it returns null without building a
            // header.
            if (-1 != input.IndexOf(ClipboardTitle, StringComparison.Ordinal)) {
                // Pass 0 tries the clipboard text as it is. Pass 1 runs only when the header was
                // found but deserializing threw, and retries with each doubled CRLF collapsed into
                // one.
                for (int  p = 0; 2 > p; ++p) {
                    try {
                        string[] alternatives = { input,
                                                  input.Replace("\r\n\r\n", "\r\n")
                        };
                        String  text = alternatives[p];
                        // The header is the same separator, title, label and type ID that
                        // Serialize writes. The data is whatever follows it, so the label and type
                        // ID must match the settings object exactly.
                        string  header = Serialize(settings, true);

                        int  i = text.IndexOf(header, StringComparison.Ordinal);
                        if (-1 != i) {
                            String  data = text.Substring(i + header.Length);
                            // The remaining text is re-encoded as UTF-8 for the Deserializer. The
                            // returned object comes from settings.Deserialize and need not be the
                            // instance passed in.
                            byte[]  bytes = System.Text.Encoding.UTF8.GetBytes(data);
                            using (MemoryStream  stream = new MemoryStream()) {
                                stream.Write(bytes, 0, bytes.Length);
                                stream.Position = 0;

                                using (Deserializer  deserializer = new Deserializer(stream)) {
                                    return settings.Deserialize(deserializer);
                                }
                            }
                        }
                        else {
                            // If the header is missing from the current text, the remaining pass
                            // is skipped and the method returns null.
                            break;
                        }
                    }
                    catch (Exception) {}
                }
            }

            // Any failure to find or parse the data ends here as null.
            return null;
        }

        //! Get the text on the clip-board.
        /*!
          <returns>Text from clip-board, empty if it cannot be read.</returns>
        */
        public static string  FromClipboard()
        {
            try {
                // GetText gives an empty string when there is no text. Any exception also gives
                // empty.
                return Clipboard.GetText();
            }
            catch (Exception) {}

            return string.Empty;
        }

        //! Delete a file assuming that it might not be there.
        /*!
          <param name='fileName'>File to delete.</param>
        */
        internal static void  DeleteFile(string  fileName)
        {
            // Paths of four characters or fewer, such as "C:\", are refused so that a root is
            // never targeted.
            if (4 >= fileName.Length) {
                throw new Exception(String.Format("Trying to delete a file with a very short path: {0}",
                                                  fileName));
            }

            // A missing file is a no-op. A failed delete is silent, so the file can still exist
            // afterwards.
            if (File.Exists(fileName)) {
                try {
                    File.Delete(fileName);
                }
                catch (IOException) {
                    // PDF file may be in use by another process (Kofax Express, a print driver or a PDF
                    // viewer). Accept the failure to remove the PDF file.
                }
                catch (UnauthorizedAccessException) {
                    // PDF file may be read-only.
                    // Accept the failure to remove the PDF file.
                }
            }
        }

        //! Copy a complete directory.
        /*!
          <param name='sourcePath'>Source path.</param>
          <param name='destinationPath'>Destination path.</param>
        */
        internal static void  CopyDirectory(
            string  sourcePath,
            string  destinationPath)
        {
            // Copies into an existing destination, overwriting same-named files and keeping files
            // that are only in the destination.
            Directory.CreateDirectory(destinationPath);

            foreach (string  sourceFile in Directory.GetFileSystemEntries(sourcePath)) {
                string  destFile = Path.Combine(destinationPath,
                                               Path.GetFileName(sourceFile));
                if (Directory.Exists(sourceFile)) {
                    CopyDirectory(sourceFile, destFile);
                }
                else {
                    File.Copy(sourceFile, destFile, true);
                }
            }
        }

        //! Delete a directory assuming that it might not be there.
        /*!
          <param name='directory'>Directory to delete.</param>
        */
        internal static void  DeleteDirectory(string  directory)
        {
            if (4 >= directory.Length) {
                throw new Exception(String.Format("Trying to delete a directory with a very short path: {0}",
                                                  directory));
            }

            if (Directory.Exists(directory)) {
                try {
                    // The delete is recursive. A failure partway can leave part of the tree in
                    // place without notice.
                    Directory.Delete(directory, true);
                }
                catch (IOException) {}
                catch (UnauthorizedAccessException) {}
            }
        }

        //! Create a directory.
        /*!
          <param name='directory'>Directory to create.</param>
        */
        internal static void  CreateDirectory(string  directory)
        {
            // The same short-path guard as DeleteFile and DeleteDirectory.
            if (4 >= directory.Length) {
                throw new Exception(String.Format("Trying to create a directory with a very short path: {0}",
                                                  directory));
            }

            Directory.CreateDirectory(directory);
        }

        //! Open the explorer and show the selected file or directory.
        /*!
          <param name='directory'>File or directory to explore.</param>
        */
        internal static void  Explore(string  directory)
        {
            System.Diagnostics.Process.Start(
                "explorer.exe",
                string.Format("{0}{1}",
                              File.Exists(directory) ? "/select, " : "",
                              directory));
        }

        //! Get the assembly version.
        /*!
          <param name='type'>A type defined in the assembly.</param>
          <return>The major and minor version number.</return>
        */
        internal static string  GetAssemblyVersion(System.Type type)
        {
            Version  version = Assembly.GetAssembly(type).GetName().Version;
            return String.Format("{0}.{1}({2})",
                                 version.Major,
                                 version.Minor,
                                 version.Build);
        }

        //! Determins if Kofax Express is a version that this connector is meant to
        //! support.
        /*!
          <return>true is Kofax Express is a supported version.</return>
        */
        internal static bool IsExpectedKofaxExpressVersion()
        {
            // An empty product version splits into {""}, which matches neither version, so a
            // missing Kofax Express gives false.
            string[] productVersion = ExpressVersion().Split(new char[] { '.' });
            return (VersionsMatch(productVersion, "3.1".Split(new char[] { '.' })) ||
                    VersionsMatch(productVersion, "3.2".Split(new char[] { '.' })));
        }

        //! Extract the version major and minor numbers from Kofax Express.
        /*!
          <return>Kofax Express major and minor versions</return>
        */
        internal static string ExpressVer()
        {
            string[] version = ExpressVersion().Split(new char[] { '.' });
            // If the version cannot be read, the split yields one element and version[1] throws.
            // Every path built from ExpressDataDirectory depends on this.
            return string.Format("{0}.{1}", version[0], version[1]);
        }

        //! Get the product information of Kofax Express.
        /*!
          <return>Kofax Express version number.</return>
        */
        private static string ExpressVersion()
        {
            try {
                string path = RegistryValue(
                    @"SOFTWARE\Kofax\Kofax Express", "ApplicationPath");
                System.Diagnostics.FileVersionInfo fi =
                    System.Diagnostics.FileVersionInfo.GetVersionInfo(
                        System.IO.Path.Combine(path, "KofaxExpress.exe"));
                return fi.ProductVersion;
            }
            catch (Exception) {
                return string.Empty;
            }
        }

        //! Compare version strings and determine if they match.
        /*!
          <param name='productVersion'>Product version.</param>
          <param name='expectedVersion'>Expected version.</param>
          <return>True if major and minor numbers match.</return>
        */
        private static bool VersionsMatch(string[] productVersion,
                                         string[] expectedVersion)
        {
            if (null != productVersion) {
                for (int i = 0 ; i < productVersion.Length ; i += 1) {

                    if (i >= expectedVersion.Length) {
                        return true;
                    }
                    else if (productVersion[i] != expectedVersion[i]) {
                        return false;
                    }
                }
            }

            return false;
        }

        //! Get a value from the registry
        /*!
          <param name='keyName'>Registry key name.</param>
          <param name='valueName'>Value name.</param>
          <returns>A string.</returns>
        */
        internal static string RegistryValue(string  keyName, string  valueName)
        {
            try {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName)) {
                    // A missing key ends up here as empty. An existing key without the value, or
                    // with a non-string value, gives null.
                    return key.GetValue(valueName) as string;
                }
            }
            catch (Exception) {}

            return string.Empty;
        }

        //! Get the license ID string.
        /*!
          <param name='expressSerialNumber'>Kofax Express serial number.</param>
          <param name='expressLicenseLevel>Kofax Express license level.</param>
          <returns>An ID for licencing.</returns>
        */
        internal static string  ExpressId(
            string  expressSerialNumber,
            string  expressLicenseLevel)
        {
            try {
                // The checksum starts at the level code plus the serial length. For level
                // "Desktop" (0) and serial "AB" it starts at 0 + 2 = 2.
                int  checksum = LicenseLevelNumber(expressLicenseLevel) + expressSerialNumber.Length;

                for (int  i = 0 ; expressSerialNumber.Length > i ; ++i) {
                    // The % binds to the product, so each character adds (code * position) mod 26.
                    // For "AB": 65 * 1 % 26 = 13 and 66 * 2 % 26 = 2, so the checksum becomes 17.
                    checksum += Convert.ToInt32(expressSerialNumber[i]) * (i + 1) % 26;
                }

                // The ID is "2", then a letter 'A' + checksum mod 26, then the level code, then
                // the serial unchanged. The example above gives "2R0AB".
                return "2" +
                    Convert.ToChar(Convert.ToByte('A') + checksum % 26) +
                    LicenseLevelNumber(expressLicenseLevel) +
                    expressSerialNumber;
            }
            catch (Exception) {
                // Every failure is reported with this one message, including a null serial and an
                // unknown license level.
                throw new Exception("Unable to retrieve license information.");
            }
        }

        //! Translate the Express product level to the licence code.
        /*!
          <param name='expressLicenseLevel'>Kofax Express license level.</param>
          <returns>A numeric code.</returns>
        */
        private static int  LicenseLevelNumber(string  expressLicenseLevel)
        {
            // Matching ignores case. The codes do not follow the listing order, and "Workstation"
            // is 6.
            if (0 == string.Compare(expressLicenseLevel, "Desktop", StringComparison.OrdinalIgnoreCase)) {
                return 0;
            }
            else if (0 == string.Compare(expressLicenseLevel, "Workgroup", StringComparison.OrdinalIgnoreCase)) {
                return 1;
            }
            else if (0 == string.Compare(expressLicenseLevel, "Workstation", StringComparison.OrdinalIgnoreCase)) {
                return 6;
            }
            else if (0 == string.Compare(expressLicenseLevel, "LV", StringComparison.OrdinalIgnoreCase)) {
                return 2;
            }
            else if (0 == string.Compare(expressLicenseLevel, "MV", StringComparison.OrdinalIgnoreCase)) {
                return 3;
            }
            else if (0 == string.Compare(expressLicenseLevel, "HV", StringComparison.OrdinalIgnoreCase)) {
                return 4;
            }
            else if (0 == string.Compare(expressLicenseLevel, "SHV", StringComparison.OrdinalIgnoreCase)) {
                return 5;
            }

            throw new Exception("Unhandled license level: " + expressLicenseLevel);
        }

        //! Format a 30 to 70 digit number to be displayed.
        /*!
          <param name='str'>Input string.</param>
          <returns>Formatted string.</returns>
        */
        internal static string  Format(string  str)
        {
            StringBuilder res = new StringBuilder();
            // len starts at -1 so that no dash goes before the first character. After that a dash
            // is inserted before every sixth kept character.
            int  len = -1;

            foreach (char  c in str) {
                // Get rid of 'old' separators, will add back later.
                if (' ' != c && '-' != c) {
                    if (5 <= ++len) {
                        len = 0;
                        res.Append('-');
                    }
                    res.Append(c);
                }
            }

            return res.ToString();
        }

        //! Make a file path that is not expressed in terms of SpecialFolder enumeration items.
        /*!
          <param name='path'>Path to make.</param>
          <return>The tagged path.</return>
        */
        internal static string  TagPath(string  path)
        {
            // The folders are tried in this order, the comparison ignores case, and the first
            // prefix found wins. For example, a path under the common application data folder
            // becomes "%CommonApplicationData%" followed by the rest of the path.
            foreach (Environment.SpecialFolder item in
                     new Environment.SpecialFolder[]{
                Environment.SpecialFolder.CommonApplicationData,
                Environment.SpecialFolder.DesktopDirectory,
                Environment.SpecialFolder.Personal })
            {
                string  prefix = Environment.GetFolderPath(item);
                if (0 == string.Compare(prefix, 0, path, 0,
                                        prefix.Length, true))
                {
                    return String.Format("%{0}%", item) +
                        path.Substring(prefix.Length);
                }
            }

            return path;
        }

        //! Expand the path to Window guaranteed paths.
        /*!
          <param name='taggedPath'>Path to make.</param>
          <return>The expanded path.</return>
        */
        internal static string  ExpandPathTag(string  taggedPath)
        {
            if (0 < taggedPath.Length &&
                '%' == taggedPath[0])
            {
                // All SpecialFolder values are tried, not only the three that TagPath writes.
                foreach (Environment.SpecialFolder item in
                         Enum.GetValues(typeof(Environment.SpecialFolder)))
                {
                    // The closing % in the tag stops one folder name from matching as the prefix
                    // of a longer one. The tag text comes from the same enum formatting TagPath
                    // uses, so the round trip depends on both producing the same name.
                    string  init = string.Format("%{0}%", item);
                    if (0 == string.Compare(init, 0, taggedPath, 0,
                                            init.Length, true))
                    {
                        return Environment.GetFolderPath(item) +
                            taggedPath.Substring(init.Length);
                    }
                }

                // A path that starts with % but has no known folder tag is rejected rather than
                // returned as it is.
                throw new Exception(string.Format("Unexpected path tag: {0}",
                                                  taggedPath));
            }

            return taggedPath;
        }

        //! Test whether a value is between two numbers.
        /*!
          <param name='value'>Value to test.</param>
          <param name='minimum'>Minumum value.</param>
          <param name='maximum'>Maximum value.</param>
          <return>Flag whether the value is in between the others.</return>
        */
        static public bool  In(int  value, int  minimum, int  maximum)
        {
            // Both bounds are inclusive. A minimum above the maximum always gives false.
            return minimum <= value && value <= maximum;
        }

        //! Test whether a value is between two numbers.
        /*!
          <param name='value'>Value to test.</param>
          <param name='minimum'>Minumum value.</param>
          <param name='maximum'>Maximum value.</param>
          <return>Flag whether the value is in between the others.</return>
        */
        static public bool  In(decimal  value, decimal  minimum, decimal  maximum)
        {
            return minimum <= value && value <= maximum;
        }

        //! Test whether a value is between two numbers.
        /*!
          <param name='value'>Value to test.</param>
          <param name='minimum'>Minumum value.</param>
          <param name='maximum'>Maximum value.</param>
          <return>Flag whether the value is in between the others.</return>
        */
        static public bool  In(float value, float  minimum, float maximum)
        {
            return minimum <= value && value <= maximum;
        }

        //! Load an export connector DLL.
        /*!
          <param name='guid'>Guid of connector to load.</param>
          <return>The connector.</return>
        */
        internal static IReleaseScript2  LoadConnector(Guid  guid)
        {
            foreach (string  libraryPath in
                     Directory.GetFiles(GetSpecialName(SpecialName.ExpressConnectorsDirectory, ""),
                                        "*.dll")) {
                try {
                    Assembly  library = Assembly.LoadFile(libraryPath);
                    foreach (Type  type in library.GetTypes()) {
                        // GetInterface matches by name only. A type whose same-named interface
                        // does not cast to IReleaseScript2 throws, and that skips the rest of its
                        // DLL.
                        if (type.IsClass && type.IsVisible &&
                            null != type.GetInterface("IReleaseScript2")) {
                            IReleaseScript2 connector = (IReleaseScript2) library.CreateInstance(type.FullName);
                            if (null != connector &&
                                connector.Id.Equals(guid)) {
                                return connector;
                            }
                        }
                    }
                }
                catch (Exception) {}
            }

            throw new Exception(string.Format("Export Connector not found: {0}",
                                              guid));
        }

        /// <summary>
        /// Lists one entry per connector name found in the connectors directory. When names
        /// collide, the first connector seen wins.
        /// </summary>
        internal static List<ConnectorInfo>  LoadConnectorInfo(string  connectorId)
        {
            IDictionary<string, Guid>  result = new Dictionary<string, Guid>();

            foreach (string  libraryPath in
                     Directory.GetFiles(GetSpecialName(SpecialName.ExpressConnectorsDirectory, ""),
                                        "*.dll")) {
                try {
                    Assembly  library = Assembly.LoadFile(libraryPath);
                    foreach (Type  type in library.GetTypes()) {
                        if (type.IsClass && type.IsVisible &&
                            null != type.GetInterface("IReleaseScript2")) {
                            IReleaseScript2  connector = (IReleaseScript2) library.CreateInstance(type.FullName);
                            if (null != connector &&
                                !result.ContainsKey(connector.Name)) {
                                result.Add(connector.Name, connector.Id);
                            }
                        }
                    }
                }
                catch (Exception) {}
            }

            {
                List<ConnectorInfo> connectors = new List<ConnectorInfo>();
                foreach (KeyValuePair<string, Guid> item in result) {
                    connectors.Add(new ConnectorInfo(item.Key, item.Value));
                }
                return connectors;
            }
        }

        //! Load an export connector DLL and set its properties.
        /*!
          <param name='guid'>Guid of connector to load.</param>
          <param name='connectorSettings'>Serialized connector settings.</param>
          <return>The connector.</return>
        */
        internal static IReleaseScript2  DeserializeConnector(
            Guid  guid,
            IDictionary<Guid, byte[]>  connectorSettings)
        {
            // Unlike exporters, a connector that fails to load or deserialize throws to the
            // caller.
            IReleaseScript2  connector = LoadConnector(guid);
            byte[]  data =
                connectorSettings.ContainsKey(guid) ?
                connectorSettings[guid] :
                new byte[0];

            using (MemoryStream  stream = new MemoryStream(data)) {
                connector.DeserializeSettings(stream);
            }

            return connector;
        }

        //! Set the properties from an export connector DLL.
        /*!
          <param name='subConnector'>Connector in use.</param>
          <param name='connectorSettings'>[out] Connector settings.</param>
        */
        internal static void SerializeConnector(
            IReleaseScript2  subConnector,
            ref IDictionary<Guid, byte[]>  connectorSettings)
        {
            using (MemoryStream stream = new MemoryStream()) {
                subConnector.SerializeSettings(stream);
                byte[] buffer = stream.ToArray();
                // Adds or replaces the settings under the connector's Id.
                if (connectorSettings.ContainsKey(
                        subConnector.Id)) {
                    connectorSettings[subConnector.Id] = buffer;
                }
                else {
                    connectorSettings.Add(
                        subConnector.Id,
                        buffer);
                }
            }
        }


        //! Find the Kofax Express MainForm.
        /*!
          <return>Reference to main form.</return>
        */
        internal static MainForm  KofaxExpressMainWindow()
        {
            try {
                // Control.FromHandle only resolves windows of this process. Any other process, no
                // process, or a form of another type yields null.
                return (MainForm) Control.FromHandle(
                    System.Diagnostics.Process.GetProcessesByName("KofaxExpress")[0].MainWindowHandle);
            }
            catch (Exception) {}

            return null;
        }

        //! Set the theme name in the DevExpress environment.
        /*!
        <param name='themeName'>Name of theme to set.</param>
        */
        static public void  SetThemeName(string  themeName)
        {
            // The DLL path is Themes\Kofax Express\<name>\<name>.dll. The name serves both as the
            // folder and as the file name.
            string  path = Path.Combine(GetSpecialName(SpecialName.ExpressThemesDirectory, "Kofax Express"),
                                       string.Format(Path.Combine("{0}", "{0}.dll"),
                                                     themeName));
            Assembly  assembly = Assembly.LoadFile(path);
            SkinManager.EnableFormSkins();
            // The skin assembly is registered before SetSkinStyle so that the style name refers to
            // a registered skin.
            SkinManager.Default.RegisterAssembly(assembly);
            UserLookAndFeel.Default.SetSkinStyle(themeName);
        }

        //! Set a window to top-most in the z-order
        /*!
          <param name='hWnd'>The window handle.</param>
        */
        static internal void  SetWindowTopMost(IntPtr  hWnd)
        {
            IntPtr HWND_TOPMOST = new IntPtr(-1);
            // Flags 3 are SWP_NOSIZE | SWP_NOMOVE, so the zero position and size are ignored and
            // only the Z order changes.
            SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, 3); // NOSIZE | NOMOVE
            SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// Discover Exporters in the DorreNia-ExportConnector.
        /// </summary>
        /// <returns>Exporters by name.</returns>
        static IDictionary<string, IExporter> LoadExporters()
        {
            IDictionary<string, IExporter> types = new Dictionary<string, IExporter>();

            foreach (string libraryPath in
                     Directory.GetFiles(GetSpecialName(
                     SpecialName.ExpressExportersDirectory, ""), "*.dll")) {
                try {
                    // get an assembly object
                    Assembly library = Assembly.LoadFile(libraryPath);

                    // now go through all of the types within the assembly comparing them to all interfaces we're looking for
                    foreach (Type type in library.GetTypes()) {
                        if (type.IsClass && type.IsVisible &&
                            null != type.GetInterface("IExporter")) {
                            IExporter exporter = (IExporter) library.CreateInstance(type.FullName);
                            // Exporters are keyed by Name, and the first instance seen for a name
                            // is kept.
                            if (null != exporter &&
                                !types.ContainsKey(exporter.Name)) {
                                types.Add(exporter.Name, exporter);
                            }
                        }
                    }
                }
                catch (Exception) {}
            }

            return types;
        }

        //! Rescan an add exporters and reset their settings.
        /*!
        <param name='exporterSettings'>Dictionary of Exporter settings.</param>
        */
        internal static List<IExporter> DeserializeExporters(IDictionary<Guid, byte[]> exporterSettings)
        {
            List<IExporter> result = new List<IExporter>();
            foreach (KeyValuePair<string, IExporter> item in LoadExporters()) {
                result.Add(item.Value);
                // Each exporter gets the settings stored under its Id, or an empty array when
                // there are none.
                DeserializeExporter(item.Value, exporterSettings);
            }
            return result;
        }

        //! Set the properties from all export plug-ins.
        /*!
          <param name='exporters'>Collection of exporters.</param>
          <param name='exporterSettings'>[out] Exporter settings.</param>
        */
        internal static void SerializeExporters(
            IList<IExporter>  exporters,
            IDictionary<Guid, byte[]> exporterSettings)
        {
            foreach (IExporter exporter in exporters) {
                SerializeExporter(exporter, exporterSettings);
            }
        }

        internal static void DeserializeExporter(IExporter exporter, IDictionary<Guid, byte[]> exporterSettings)
        {
            byte[] data =
                exporterSettings.ContainsKey(exporter.Id) ?
                exporterSettings[exporter.Id] :
                new byte[0];

            DeserializeExporter(exporter, data);
        }

        /// <summary>
        /// Deserialization errors are swallowed, and the exporter keeps whatever state it has.
        /// </summary>
        internal static void DeserializeExporter(IExporter exporter, byte[] exporterData)
        {
            try {
                using (MemoryStream stream = new MemoryStream(exporterData)) {
                    exporter.DeserializeSettings(stream);
                }
            }
            catch (Exception) {}
        }
        //! Set the properties from an export plug-ins.
        /*!
          <param name='exporter'>An exporter.</param>
          <param name='exporterSettings'>[out] Exporter settings.</param>
        */
        static void SerializeExporter(IExporter exporter, IDictionary<Guid, byte[]> exporterSettings)
        {
            byte[] buffer = SerializeExporter(exporter);
            if (exporterSettings.ContainsKey(exporter.Id)) {
                exporterSettings[exporter.Id] = buffer;
            }
            else {
                exporterSettings.Add(exporter.Id, buffer);
            }
        }

        /// <summary>
        /// A failure yields an empty array, which reloads the same way as having no saved settings.
        /// </summary>
        internal static byte[] SerializeExporter(IExporter exporter)
        {
            try {
                using (MemoryStream stream = new MemoryStream()) {
                    exporter.SerializeSettings(stream);
                    return stream.ToArray();
                }
            }
            catch (Exception) {}
            return new byte[0];
        }


        /// <summary>
        /// Builds nine-digit, zero-padded names in path. It only checks for existence and creates
        /// no file.
        /// </summary>
        internal static String  GetTempFileName(
            string  path,
            ref int  fileNameNumber,
            string  fileExtension)
        {
            // The counter is decremented before use and handed back through ref, so the next call
            // carries on below the last name tried. Starting at 1000, the first candidate is
            // "000000999" plus the extension.
            while (0 <= --fileNameNumber) {
                string  tempFile = Path.Combine(
                    path, String.Format(@"{0:D9}{1}",
                                        fileNameNumber,
                                        fileExtension));
                if (!File.Exists(tempFile)) {
                    return tempFile;
                }
            }

            // Thrown once the counter has gone below zero.
            throw new Exception("No temp file name available.");
        }

        /// <summary>
        /// Get value for a key.  The key is checked.
        /// </summary>
        /// <param name="table">Table looked up.</param>
        /// <param name="key">Key used.</param>
        /// <returns>String value.</returns>
        internal static String GetValue(IDictionary<String, String> table, String key)
        {
            try {
                // A missing key, or a null table or key, gives an empty string.
                return table[key];
            }
            catch (Exception) { }

            return String.Empty;
        }

        /// <summary>
        /// Get value at index.  The index is checked.
        /// </summary>
        /// <param name="values">List indexed.</param>
        /// <param name="index">Index used.</param>
        /// <returns>String value.</returns>
        internal static String GetValue(IList<String> values, int index)
        {
            if (null != values) {
                // A null element also gives an empty string.
                if (!(index >= values.Count) && null != values[index]) {
                    return values[index];
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Get a date from a string formatted according to a template.
        /// </summary>
        /// <param name="dateFormat">Format of the value string.</param>
        /// <param name="value">Date value.</param>
        /// <returns>The coorresponding Date.</returns>
        internal static DateTime ToDate(String dateFormat, String value)
        {
            int year = -1, day = -1, month = -1;

            // Format and value share positions. With "DD.MM.YYYY" the day is read from characters
            // 0-1, the month from 3-4 and the year from 6-9. Characters other than these tokens
            // are skipped, so separators must line up in both strings.
            for (int  i = 0 ; dateFormat.Length > i ;) {
                try {
                    if (i <= dateFormat.Length - 2 &&
                        "DD" == dateFormat.Substring(i, 2)) {
                        day = Convert.ToInt32(value.Substring(i, 2));
                        i += 2;
                        continue;
                    }
                    else if (i <= dateFormat.Length - 2 &&
                             "MM" == dateFormat.Substring(i, 2)) {
                        month = Convert.ToInt32(value.Substring(i, 2));
                        i += 2;
                        continue;
                    }
                    else if (i <= dateFormat.Length - 4 &&
                             "YYYY" == dateFormat.Substring(i, 4)) {
                        year = Convert.ToInt32(value.Substring(i, 4));
                        i += 4;
                        continue;
                    }
                    else {
                        ++i;
                    }
                }
                catch (Exception) {
                    // Non-numeric digits or a value shorter than the format are reported as an
                    // invalid date.
                    throw new Exception("Invalid date.");
                }
            }

            // A format that lacks any one of DD, MM or YYYY is rejected. A token that appears
            // twice keeps its last value.
            if (-1 == day || -1 == month || -1 == year) {
                throw new Exception("Unexpected date format.");
            }

            // An out-of-range day or month throws here from the DateTime constructor, not as
            // "Invalid date".
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Sums pages over document numbers FirstDocumentNumber to LastDocumentNumber inclusive.
        /// </summary>
        internal static int  BatchPageCount(IBatch  batch)
        {

            int  pageCount = 0;
            for (int  j = batch.FirstDocumentNumber;
                    j <= batch.LastDocumentNumber; ++j) {
                pageCount += batch.GetDocument(j).PageCount;
            }

            return pageCount;
        }

        /// <summary>
        /// Returns the highest sheet number on any page, or 0 for a batch with no pages. Documents
        /// and pages are addressed from 1.
        /// </summary>
        internal static int  BatchSheeNumber(IBatch  batch)
        {

            int  sheetNumber = 0;
            for (int  i = 0; i < batch.DocumentCount; ++i) {
                IDocument document = batch.GetDocument(i + 1);
                for (int  p = 1; p <= document.PageCount; ++p) {

                    int  sheet = document.GetPage(p).SheetNumber;
                    if (sheetNumber < sheet) {
                        sheetNumber = sheet;
                    }
                }
            }

            return sheetNumber;
        }

        /// <summary>
        /// Get the name of the default Printer.
        /// </summary>
        internal static string  DefaultPrinter
        {
            get {
                // This is a fixed marker text, not a looked-up printer name.
                return "{Default Printer}";
            }
        }

        /// <summary>
        /// Get the name of the user logged into Windows.
        /// </summary>
        internal static string  UserName
        {
            get {
                return Environment.UserName;
            }
        }

        /// <summary>
        /// Get the name of the computer.
        /// </summary>
        internal static string  ComputerName
        {
            get {
                return Environment.MachineName;
            }
        }

        /// <summary>
        /// Get the value of a property of an object.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Value of the property.</returns>
        internal static object  GetProperty(Object  obj,
            string  propertyName)
        {
            return obj.GetType().InvokeMember(propertyName,
                                              BindingFlags.GetProperty,
                                              null, obj, null);
        }

        /// <summary>
        /// Formate a size in cm.
        /// </summary>
        /// <param name="cm"> size in cms.</param>
        /// <returns>String with size.</returns>
        internal static string  FormatSizeCm(SizeF  cm)
        {
            return FormatSizeCm(cm.Width) + " x " +
                   FormatSizeCm(cm.Height);
        }

        /// <summary>
        /// Formate a size in cm.
        /// </summary>
        /// <param name="cm">Size in cm.</param>
        /// <returns>String with size.</returns>
        internal static string  FormatSizeCm(float  cm)
        {
            // Uses current-culture decimals. On a non-metric region, 21 x 29.7 cm shows as "8.27 x
            // 11.69".
            return string.Format("{0:0.00}", CmToLocal(cm));
        }

        /// <summary>
        /// Convert a size to local notation.
        /// </summary>
        /// <param name="value">Number to cast.</param>
        /// <returns>inch or cm.</returns>
        internal static Decimal  CmToLocal(float  value)
        {
            return CmToLocal(value, 2);
        }

        /// <summary>
        /// Convert a size to local notation with specific decimals.
        /// </summary>
        /// <param name="value">Number to cast.</param>
        /// <returns>inch or cm.</returns>
        internal static decimal  CmToLocal(float  value, int  decimals)
        {
            float  factor = RegionInfo.CurrentRegion.IsMetric ? 1.0f : 2.54f;
            // The quotient is 10 to the power of decimals, cut from the digit string, so decimals
            // must be 0 to 10. With 2 it is 100, and 10 cm on a non-metric region gives 100 * 10 /
            // 2.54 = 393.7, plus 0.5 = 394, so 3.94.
            float  quotient = Convert.ToSingle("10000000000".Substring(0, 1 + decimals));
            // Adding 0.5 before the int cast rounds to nearest only for non-negative values,
            // because the cast truncates toward zero.
            return Convert.ToDecimal(((int) (quotient * value / factor + 0.5)) /
                                     quotient);
        }

        /// <summary>
        /// Convert a size to local notation.
        /// </summary>
        /// <param name="value">Decimal number to cast.</param>
        /// <returns>cm or inch.</returns>
        internal static float  LocalToCm(Decimal  value)
        {
            float  factor = RegionInfo.CurrentRegion.IsMetric ? 1.0f : 2.54f;
            // This is the inverse of CmToLocal and does no rounding.
            return (float) value * factor;
        }

        internal static int  CmToPixelsH(Graphics  graphics,
                                         float  cm)
        {
            // Converts cm to inches and then to pixels, truncating. 2.54 cm at 96 dpi gives 96.
            return (int) (cm / 2.54 * graphics.DpiX);
        }

        internal static int  CmToPixelsV(Graphics  graphics,
                                         float  cm)
        {
            return (int) (cm / 2.54 * graphics.DpiY);
        }

        /// <summary>
        /// Show a popup menu.
        /// </summary>
        /// <param name="form">Mask form.</param>
        /// <param name="control">Control to pop.</param>
        internal static void ShowMenu(
            Form  form, Control  control,
            PopupMenu  popupMenuMask)
        {
            // Given a control, the location of a popup is relative to the form
            // it is on. We need to remove all controls between the host form and
            // the control to calculate its location in the form.

            // First locate the top border of the control as we want the menu to be
            // under the control.
            Point  pos = new Point(0, control.Height);

            // Find the location of the control in the form.
            for (Control c = control; form != c; c = c.Parent) {
                // Each control's Location is relative to its parent, so summing up to the form
                // gives form client coordinates. The control must sit inside form, or c runs out
                // to null.
                pos.Offset(c.Location);
            }

            // pos already includes control.Height, so the menu opens below the control's bottom
            // edge.
            popupMenuMask.ShowPopup(form.PointToScreen(pos));
        }

        /// <summary>
        /// The date of the export. The date is stored in the key CB_ExportDate if it did not already exist.
        /// </summary>
        /// <param name="releaseData">Dictionary of field/Meta-Data values.</param>
        /// <returns>The date of the export.</returns>
        internal static DateTime ExportDate(IDictionary<string, string>  releaseData)
        {
            if (!releaseData.Keys.Contains(@"CB_ExportDate")) {
                // The first caller stores the time in sortable "s" form with no zone. Every later
                // caller in the same run gets that same moment back.
                releaseData.Add(@"CB_ExportDate", DateTime.Now.ToString("s"));
            }

            // Because of the round trip through "s" text, the result is whole seconds even on the
            // first call.
            return DateTime.Parse(releaseData[@"CB_ExportDate"]);
        }

        /// <summary>
        /// Get and shuffle the export ID for the export run.
        /// </summary>
        /// <param name="releaseData">Dictionary of field/Meta-Data values.</param>
        /// <param name="exporterId">Exporter ID.</param>
        /// <returns>Export ID as text.</returns>
        internal static string ExportId(
            IDictionary<string, string>  releaseData,
            string exporterId)
        {
            // Note: this goes forever if you run out of IDs.
            for (int i = 0 ; ; ++i) {
                // Keys run CB_Export_<exporterId>_0, _1, and so on. The first free one is marked
                // "Reserved" and returned as the key itself, not as a number.
                string  exportIdKey = string.Format("{0}_{1}_{2}",
                                                    CbExport, exporterId, i);
                if (!releaseData.Keys.Contains(exportIdKey)) {
                    releaseData.Add(exportIdKey, "Reserved");
                    return exportIdKey;
                }
            }
        }

        /// <summary>
        /// Get a value from the Release Script shared area. Every value will start with CB_Export_
        /// </summary>
        /// <param name="releaseData">Dictionary of field/Meta-Data values.</param>
        /// <param name="key">Key to get.</param>
        /// <returns>Value or null.</returns>
        internal static string GetKey(IDictionary<string,string> releaseData,
                                      string key)
        {
            // Keys live under "CB_Export_" plus the key. A missing slot gives null, not an empty
            // string.
            string  slot = string.Format("{0}_{1}", CbExport, key);
            return releaseData.Keys.Contains(slot) ? releaseData[slot] : null;
        }

        /// <summary>
        /// Set a value in the Release Script shared area. Every value will start with CB_Export_
        /// </summary>
        /// <param name="releaseData">Dictionary of field/Meta-Data values.</param>
        /// <param name="key">Key to set.</param>
        /// <param name="value">Value to set.</param>
        internal static void SetKey(IDictionary<string, string>  releaseData,
                                    string  key,
                                    string  value)
        {
            string  slot = string.Format("{0}_{1}", CbExport, key);
            // Removing and re-adding replaces any existing value for the slot.
            if (releaseData.Keys.Contains(slot)) {
                releaseData.Remove(slot);
            }
            releaseData.Add(slot, value);
        }

        /// <summary>
        /// Get the image codec information.
        /// </summary>
        /// <param name="mimeType">Euro std mime type string.</param>
        /// <returns>ImageCodecInfo.</returns>
        internal static ImageCodecInfo GetImageCodecInfo(string  mimeType)
        {
            foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders()) {
                // The match is exact and case-sensitive, for example "image/jpeg".
                if (info.MimeType == mimeType) {
                    return info;
                }
            }

            throw new Exception(string.Format("Cannot find encoder of type '{0}'.", mimeType));
        }
    }
}
