/*
 * Compares a locally recorded version with a remote manifest and, when they differ or the main
 * executable is missing, replaces the application's files from a downloaded zip. Both public
 * update methods run the same sequence: read the local version, fetch and parse the manifest,
 * decide, offer to kill processes running from the app folder, wait for the lock to clear,
 * download, check the SHA-256, extract, copy over the app directory and store the manifest as the
 * new local version file. UpdateAsync reports percentages; UpdateAndLaunchAsync reports nothing
 * and starts the executable itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Linq;

namespace UpdaterApp
{
    /// <summary>
    /// Value handed to IProgress on every report: a percentage between 0 and 100 plus a status line
    /// for display.
    /// </summary>
    public class UpdateProgress
    {
        public int Percent { get; set; }
        public string Status { get; set; }
    }

    public static class UpdaterLogic
    {
        /// <summary>
        /// The manifest is always requested with a random nocache query appended.
        /// </summary>
        private const string VersionUrl = "https://updates.example/product/version.json";
        /// <summary>
        /// Used only when the manifest carries no zipUrl field.
        /// </summary>
        private const string ZipUrl = "https://updates.example/product/releases/download/v1.1.38/V-Shift.zip";
        /// <summary>
        /// Folder under the user's temp path; it is deleted and recreated on every update run, so
        /// any earlier download or extraction is discarded.
        /// </summary>
        private const string TempDirName = "VShiftUpdate";
        private const string MainExeName = "Main.exe";
        /// <summary>
        /// After a successful install the whole remote manifest text is written to this file in the
        /// app directory, and on the next run its version field becomes the local version.
        /// </summary>
        private const string LocalVersionFile = "version.json";

        /// <summary>
        /// Built only by ParseRemoteVersionInfo, so Version and Sha256 are always present, Sha256
        /// is 64 hex digits and ZipUrl may be null.
        /// </summary>
        private class RemoteVersionInfo
        {
            public string Version { get; set; }
            public string Sha256 { get; set; }
            public string ZipUrl { get; set; }
        }

        /// <summary>
        /// Compares as System.Version when both sides parse, so " 1.2.0" matches "1.2.0", but "1.2"
        /// does not match "1.2.0" because a missing build component is -1, not 0. A blank value on
        /// either side counts as a mismatch, which forces an update.
        /// </summary>
        private static bool VersionsMatch(string local, string remote)
        {
            if (string.IsNullOrWhiteSpace(local) || string.IsNullOrWhiteSpace(remote))
            {
                return false;
            }

            if (Version.TryParse(local.Trim(), out var localVersion)
                && Version.TryParse(remote.Trim(), out var remoteVersion))
            {
                return localVersion == remoteVersion;
            }

            // Strings that Version cannot parse, such as "1.2.0-beta", take this path and must
            // match character for character, case included.
            return string.Equals(local.Trim(), remote.Trim(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Runs the same steps as UpdateAsync, but progress stays null so every Report call does
        /// nothing. It starts the main executable both when nothing needs updating and after a
        /// completed copy. A cancel or error-dialog return leaves the executable not started, and
        /// HTTP or manifest errors propagate to the caller.
        /// </summary>
        public static async Task UpdateAndLaunchAsync()
        {
            IProgress<UpdateProgress> progress = null;

            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            string mainExePath = Path.Combine(exeDir, MainExeName);

            // 1. ローカルバージョン確認
            string localVersion = "0.0.0";
            string localVersionPath = Path.Combine(exeDir, LocalVersionFile);
            // The manifest file takes priority. If it exists but cannot be read or has no version
            // field, the local version stays "0.0.0" and the assembly is not consulted.
            if (File.Exists(localVersionPath))
            {
                try
                {
                    string json = File.ReadAllText(localVersionPath);
                    var match = System.Text.RegularExpressions.Regex.Match(json, "\"version\"\\s*:\\s*\"([^\"]+)\"");
                    if (match.Success)
                    {
                        localVersion = match.Groups[1].Value;
                    }
                }
                catch { }
            }
            else if (File.Exists(mainExePath))
            {
                try
                {
                    // GetAssemblyName reads metadata without loading the assembly. It throws for a
                    // file that is not a .NET assembly, and the empty catch then leaves "0.0.0".
                    AssemblyName localAssemblyName = AssemblyName.GetAssemblyName(mainExePath);
                    localVersion = localAssemblyName.Version?.ToString() ?? "0.0.0";
                }
                catch { }
            }

            // 2. リモートバージョン確認
            string remoteVersion = null;
            string remoteZipUrl = ZipUrl; // fallback to hardcoded URL
            string remoteVersionJson;
            string expectedSha256;
            using (HttpClient client = new HttpClient())
            {
                // A fresh GUID makes every request URL unique, so caches along the way cannot
                // serve a stale manifest.
                string cacheBuster = Guid.NewGuid().ToString();
                HttpResponseMessage remoteVersionResponse = await client.GetAsync(VersionUrl + "?nocache=" + cacheBuster);
                // A non-success status throws HttpRequestException out of the method before
                // anything on disk is touched.
                remoteVersionResponse.EnsureSuccessStatusCode();
                remoteVersionJson = await remoteVersionResponse.Content.ReadAsStringAsync();
                // Throws InvalidOperationException when the manifest lacks version or a valid
                // sha256, which also aborts the run.
                RemoteVersionInfo remoteInfo = ParseRemoteVersionInfo(remoteVersionJson);
                remoteVersion = remoteInfo.Version;
                expectedSha256 = remoteInfo.Sha256;
                if (!string.IsNullOrWhiteSpace(remoteInfo.ZipUrl))
                {
                    remoteZipUrl = remoteInfo.ZipUrl;
                }
            }

            Report(progress, 5, "バージョン確認完了");

            // 3. 判定
            bool versionChanged = !VersionsMatch(localVersion, remoteVersion);
            bool mainMissing = false;
            if (!File.Exists(mainExePath))
            {
                mainMissing = true;
            }

            // Skipping the install requires both a version match and an existing Main.exe.
            if (!versionChanged && !mainMissing)
            {
                // 最新版
                Process.Start(new ProcessStartInfo { FileName = mainExePath, UseShellExecute = true });
                return; // 最新版の場合は終了
            }

            Report(progress, 10, "ダウンロード準備中...");

            // 5. プロセス終了とロック解除
            if (!mainMissing)
            {
                // Only an existing install can hold file locks, so processes are enumerated only
                // in that case.
                Process[] allProcesses = Process.GetProcesses();
                int currentId = Process.GetCurrentProcess().Id;
                Process[] mainProcesses = allProcesses.Where(p =>
                {
                    try
                    {
                        string processPath = "";
                        try { processPath = p.MainModule.FileName; } catch { }
                        // This is a prefix test, so processes started from subfolders of the app
                        // directory also match. Processes whose module path cannot be read,
                        // because access is denied or they have exited, keep an empty path and are
                        // excluded, as is this process.
                        return processPath.StartsWith(exeDir, StringComparison.OrdinalIgnoreCase) && p.Id != currentId;
                    }
                    catch
                    {
                        return false;
                    }
                }).ToArray();

                if (mainProcesses.Any())
                {
                    // Answering No returns without changing anything on disk.
                    if (ShowOnUI("V-Shift本体または関連プロセスが起動中です。終了してアップデートを続行しますか？", "アップデート確認", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        foreach (var p in mainProcesses)
                        {
                            try
                            {
                                // Failures to kill or wait are swallowed so the remaining
                                // processes are still attempted.
                                p.Kill();
                                p.WaitForExit();
                            }
                            catch { }
                        }
                        // A fixed ten-second pause blocks the calling thread after the kills,
                        // before the lock check below.
                        Thread.Sleep(10000);
                    }
                    else
                    {
                        return; // キャンセル
                    }
                }

                // Every enumerated Process object is disposed, not only the killed ones, releasing
                // their handles.
                foreach (var p in allProcesses)
                {
                    p.Dispose();
                }

                // GC 実行
                GC.Collect();
                // Runs finalizers for objects in this process before the exclusive open below is
                // attempted.
                GC.WaitForPendingFinalizers();

                // Polls for up to ten seconds for an exclusive open of Main.exe; on failure the
                // update ends with an error dialog.
                if (!WaitForFileUnlock(mainExePath, 10000))
                {
                    ShowOnUI("V-Shift.exeのロックが解除されませんでした。", "アップデートエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // 6. ダウンロード
            string tempDir = Path.Combine(Path.GetTempPath(), TempDirName);
            // ExtractToDirectory throws if a target file already exists, so clearing the folder
            // first keeps files from an earlier run out of the way.
            if (Directory.Exists(tempDir))
            {
                Directory.Delete(tempDir, true);
            }
            Directory.CreateDirectory(tempDir);
            string zipPath = Path.Combine(tempDir, "V-Shift.zip");

            using (HttpClient client = new HttpClient())
            {
                // The default HttpClient timeout is 100 seconds; large packages get ten minutes.
                client.Timeout = TimeSpan.FromMinutes(10);
                // The cache-busting parameter is joined with & or ? depending on whether the URL
                // already has a query. ResponseHeadersRead lets the body stream to disk instead of
                // being buffered in memory first.
                HttpResponseMessage zipResponse = await client.GetAsync(remoteZipUrl + (remoteZipUrl.Contains("?") ? "&" : "?") + "nocache=" + Guid.NewGuid().ToString(), HttpCompletionOption.ResponseHeadersRead);
                zipResponse.EnsureSuccessStatusCode();
                using (FileStream fs = new FileStream(zipPath, FileMode.Create, FileAccess.Write))
                {
                    await zipResponse.Content.CopyToAsync(fs);
                }
            }

            // The hash is checked before extraction, so a package that does not match the manifest
            // never reaches the app directory; the temp folder is left in place.
            if (!VerifyFileSha256(zipPath, expectedSha256))
            {
                ShowOnUI("アップデートファイルの整合性検証に失敗しました。更新を中断します。", "アップデートエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // 7. 解凍
            string extractDir = Path.Combine(tempDir, "files");
            // Extracts into a files subfolder, which cannot exist yet because the temp folder was
            // just recreated.
            System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, extractDir);

            // GC 実行
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // 8. 上書き
            string[] selfFiles = new[] { "V-Shift.exe", "V-Shift.pdb" };
            // The two names in selfFiles are left out at any depth, compared by file name only and
            // ignoring case.
            string[] filesToCopy = Directory.GetFiles(extractDir, "*", SearchOption.AllDirectories).Where(f => !selfFiles.Contains(Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)).ToArray();

            foreach (string sourceFile in filesToCopy)
            {
                // Keeps the zip's folder layout, so files/sub/a.dll lands at appdir/sub/a.dll,
                // overwriting any existing file.
                string relativePath = Path.GetRelativePath(extractDir, sourceFile);
                string destFile = Path.Combine(exeDir, relativePath);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destFile));
                    File.Copy(sourceFile, destFile, true);
                }
                catch (Exception ex)
                {
                    // The first failed copy stops the run. Files already copied stay replaced, and
                    // the version file is not rewritten.
                    ShowOnUI($"ファイル {destFile} のコピー中にエラーが発生しました。\n{ex.GetType().Name}: {ex.Message}", "アップデートエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // 9. バージョン保存
            try
            {
                // Stores the raw manifest text, not just the version. A write error is swallowed,
                // since the files are already in place by this point.
                if (!string.IsNullOrEmpty(remoteVersionJson))
                {
                    File.WriteAllText(localVersionPath, remoteVersionJson);
                }
            }
            catch { }

            // 完了後 Main.exe 起動
            Process.Start(new ProcessStartInfo { FileName = mainExePath, UseShellExecute = true });
        }

        /// <summary>
        /// Used by the window. It reports 0, 5, 10, then 15 to 70 during the download, 75, 80, 85
        /// to 95 during the copy and 100 at the end. When already up to date it reports 100 and
        /// returns without launching anything, leaving the start of Main.exe to the caller.
        /// </summary>
        public static async Task UpdateAsync(IProgress<UpdateProgress> progress = null)
        {
            Report(progress, 0, "初期化中...");

            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            string mainExePath = Path.Combine(exeDir, MainExeName);

            // 1. ローカルバージョン確認
            string localVersion = "0.0.0";
            string localVersionPath = Path.Combine(exeDir, LocalVersionFile);
            if (File.Exists(localVersionPath))
            {
                try
                {
                    string json = File.ReadAllText(localVersionPath);
                    // Matches the first quoted "version" value anywhere in the text rather than
                    // parsing JSON, so an earlier nested version key would win.
                    var match = System.Text.RegularExpressions.Regex.Match(json, "\"version\"\\s*:\\s*\"([^\"]+)\"");
                    if (match.Success)
                    {
                        localVersion = match.Groups[1].Value;
                    }
                }
                catch { }
            }
            else if (File.Exists(mainExePath))
            {
                try
                {
                    AssemblyName localAssemblyName = AssemblyName.GetAssemblyName(mainExePath);
                    localVersion = localAssemblyName.Version?.ToString() ?? "0.0.0";
                }
                catch { }
            }

            // 2. リモートバージョン確認
            string remoteVersion = null;
            string remoteZipUrl = ZipUrl; // fallback to hardcoded URL
            string remoteVersionJson;
            string expectedSha256;
            using (HttpClient client = new HttpClient())
            {
                string cacheBuster = Guid.NewGuid().ToString();
                // Network or status errors here propagate to the caller's await and end the run.
                HttpResponseMessage remoteVersionResponse = await client.GetAsync(VersionUrl + "?nocache=" + cacheBuster);
                remoteVersionResponse.EnsureSuccessStatusCode();
                remoteVersionJson = await remoteVersionResponse.Content.ReadAsStringAsync();
                RemoteVersionInfo remoteInfo = ParseRemoteVersionInfo(remoteVersionJson);
                remoteVersion = remoteInfo.Version;
                expectedSha256 = remoteInfo.Sha256;
                if (!string.IsNullOrWhiteSpace(remoteInfo.ZipUrl))
                {
                    remoteZipUrl = remoteInfo.ZipUrl;
                }
            }

            Report(progress, 5, "バージョン確認完了");

            // 3. 判定
            bool versionChanged = !VersionsMatch(localVersion, remoteVersion);
            bool mainMissing = false;
            if (!File.Exists(mainExePath))
            {
                mainMissing = true;
            }

            // This is the up-to-date path: 100% is reported and nothing is launched from here.
            if (!versionChanged && !mainMissing)
            {
                Report(progress, 100, "最新版です。");
                return;
            }

            Report(progress, 10, "ダウンロード準備中...");

            // 5. プロセス終了とロック解除
            if (!mainMissing)
            {
                Process[] allProcesses = Process.GetProcesses();
                int currentId = Process.GetCurrentProcess().Id;
                // The same process selection as in UpdateAndLaunchAsync: anything running from the
                // app directory except this process.
                Process[] mainProcesses = allProcesses.Where(p =>
                {
                    try
                    {
                        string processPath = "";
                        try { processPath = p.MainModule.FileName; } catch { }
                        return processPath.StartsWith(exeDir, StringComparison.OrdinalIgnoreCase) && p.Id != currentId;
                    }
                    catch
                    {
                        return false;
                    }
                }).ToArray();

                if (mainProcesses.Any())
                {
                    if (ShowOnUI("V-Shift本体または関連プロセスが起動中です。終了してアップデートを続行しますか？", "アップデート確認", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        foreach (var p in mainProcesses)
                        {
                            try
                            {
                                p.Kill();
                                p.WaitForExit();
                            }
                            catch { }
                        }
                        // The pause blocks the calling thread, so when this runs on the UI thread
                        // no progress is drawn during it.
                        Thread.Sleep(10000);
                    }
                    else
                    {
                        return; // キャンセル
                    }
                }

                foreach (var p in allProcesses)
                {
                    p.Dispose();
                }

                // GC 実行
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // Main.exe must be exclusively openable before any download starts.
                if (!WaitForFileUnlock(mainExePath, 10000))
                {
                    ShowOnUI("V-Shift.exeのロックが解除されませんでした。", "アップデートエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // 6. ダウンロード
            Report(progress, 15, "ダウンロード中...");

            // The same temp folder as UpdateAndLaunchAsync, cleared before every run.
            string tempDir = Path.Combine(Path.GetTempPath(), TempDirName);
            if (Directory.Exists(tempDir))
            {
                Directory.Delete(tempDir, true);
            }
            Directory.CreateDirectory(tempDir);
            string zipPath = Path.Combine(tempDir, "V-Shift.zip");

            using (HttpClient client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromMinutes(10);
                HttpResponseMessage zipResponse = await client.GetAsync(remoteZipUrl + (remoteZipUrl.Contains("?") ? "&" : "?") + "nocache=" + Guid.NewGuid().ToString(), HttpCompletionOption.ResponseHeadersRead);
                zipResponse.EnsureSuccessStatusCode();

                // ContentLength is null when the server sends no length, and then the loop below
                // writes the file without reporting progress.
                long? totalBytes = zipResponse.Content.Headers.ContentLength;

                using (Stream stream = await zipResponse.Content.ReadAsStreamAsync())
                using (FileStream fs = new FileStream(zipPath, FileMode.Create, FileAccess.Write))
                {
                    // 81,920 bytes is the default buffer size of Stream.CopyTo.
                    byte[] buffer = new byte[81920];
                    long totalRead = 0;
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await fs.WriteAsync(buffer, 0, read);
                        totalRead += read;

                        if (totalBytes.HasValue && totalBytes.Value > 0)
                        {
                            // The download spans 15 to 70%: 30 MB of 60 MB gives 15 + (int)27.5 =
                            // 42. The megabyte figures use integer division, so anything under 1
                            // MB shows as 0MB.
                            int downloadPercent = 15 + (int)((totalRead * 55.0) / totalBytes.Value);
                            Report(progress, Math.Min(70, downloadPercent), $"ダウンロード中... {totalRead / 1024 / 1024}MB / {totalBytes.Value / 1024 / 1024}MB");
                        }
                    }
                }
            }

            Report(progress, 75, "検証中...");
            // A failed check leaves the download in the temp folder and the app directory
            // untouched.
            if (!VerifyFileSha256(zipPath, expectedSha256))
            {
                ShowOnUI("アップデートファイルの整合性検証に失敗しました。更新を中断します。", "アップデートエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // 7. 解凍
            Report(progress, 80, "展開中...");
            string extractDir = Path.Combine(tempDir, "files");
            // ExtractToDirectory throws on a corrupt archive; that exception is not caught here.
            System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, extractDir);

            // GC 実行
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // 8. 上書き
            Report(progress, 85, "インストール中...");
            string[] selfFiles = new[] { "V-Shift.exe", "V-Shift.pdb" };
            // Files are listed recursively, so nested folders in the package are copied too.
            string[] filesToCopy = Directory.GetFiles(extractDir, "*", SearchOption.AllDirectories).Where(f => !selfFiles.Contains(Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)).ToArray();

            // If the filtered list is empty the loop never runs, so the division by totalFiles is
            // never reached with zero.
            int totalFiles = filesToCopy.Length;
            int copiedFiles = 0;

            foreach (string sourceFile in filesToCopy)
            {
                string relativePath = Path.GetRelativePath(extractDir, sourceFile);
                string destFile = Path.Combine(exeDir, relativePath);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destFile));
                    File.Copy(sourceFile, destFile, true);
                    copiedFiles++;

                    // The copy spans 85 to 95%: 3 of 12 files gives 85 + (int)2.5 = 87.
                    int installPercent = 85 + (int)((copiedFiles * 10.0) / totalFiles);
                    Report(progress, Math.Min(98, installPercent), "インストール中...");
                }
                catch (Exception ex)
                {
                    // Returns after the dialog without reporting 100%, and the window then still
                    // forces 100% and launches Main.exe.
                    ShowOnUI($"ファイル {destFile} のコピー中にエラーが発生しました。\n{ex.GetType().Name}: {ex.Message}", "アップデートエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // 9. バージョン保存
            try
            {
                if (!string.IsNullOrEmpty(remoteVersionJson))
                {
                    // The next run reads its version field from this file and skips the download
                    // when it matches.
                    File.WriteAllText(localVersionPath, remoteVersionJson);
                }
            }
            catch { }

            // Reached only after every file has been copied.
            Report(progress, 100, "完了");
        }

        /// <summary>
        /// Null-safe wrapper around IProgress. Every call creates a new UpdateProgress, so
        /// receivers never share one mutable instance.
        /// </summary>
        private static void Report(IProgress<UpdateProgress> progress, int percent, string status)
        {
            if (progress != null)
            {
                progress.Report(new UpdateProgress { Percent = percent, Status = status });
            }
        }

        /// <summary>
        /// Performs no existence check; Process.Start throws if Main.exe is absent from the app
        /// directory.
        /// </summary>
        public static void LaunchMainExe()
        {
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            Process.Start(new ProcessStartInfo { FileName = Path.Combine(exeDir, MainExeName), UseShellExecute = true });
        }

        /// <summary>
        /// When called off the UI thread, it marshals MessageBox.Show onto the application
        /// dispatcher and blocks until the user answers. With no current Application, or when
        /// already on the UI thread, it shows the box directly.
        /// </summary>
        public static MessageBoxResult ShowOnUI(string message, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(() =>
                {
                    return MessageBox.Show(message, caption, buttons, icon);
                });
            }
            return MessageBox.Show(message, caption, buttons, icon);
        }

        /// <summary>
        /// The file counts as unlocked as soon as it can be opened read-write with FileShare.None.
        /// Any exception, including a missing file, counts as locked and is retried every 200 ms
        /// until maxWaitMs elapses, which is about 50 attempts for 10000 ms. The stream is closed
        /// at once by the using.
        /// </summary>
        public static bool WaitForFileUnlock(string filePath, int maxWaitMs = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < maxWaitMs)
            {
                try
                {
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        return true;
                    }
                }
                catch
                {
                    Thread.Sleep(200);
                }
            }
            return false;
        }

        /// <summary>
        /// Extracts values by regex rather than parsing JSON, taking the first match for each key.
        /// Version and sha256 are required, and zipUrl is optional.
        /// </summary>
        private static RemoteVersionInfo ParseRemoteVersionInfo(string json)
        {
            var versionMatch = System.Text.RegularExpressions.Regex.Match(json, "\"version\"\\s*:\\s*\"([^\"]+)\"");
            // The hash must be exactly 64 hex digits directly inside quotes. A 63- or 65-digit
            // value, or one containing spaces, fails the pattern and triggers the exception below.
            var sha256Match = System.Text.RegularExpressions.Regex.Match(json, "\"sha256\"\\s*:\\s*\"([0-9a-fA-F]{64})\"");
            var zipMatch = System.Text.RegularExpressions.Regex.Match(json, "\"zipUrl\"\\s*:\\s*\"([^\"]+)\"");

            if (!versionMatch.Success)
            {
                throw new InvalidOperationException("version.jsonにversionが存在しません。");
            }

            if (!sha256Match.Success)
            {
                throw new InvalidOperationException("version.jsonにsha256が存在しないため、更新を中断しました。");
            }

            return new RemoteVersionInfo
            {
                Version = versionMatch.Groups[1].Value,
                Sha256 = sha256Match.Groups[1].Value,
                ZipUrl = zipMatch.Success ? zipMatch.Groups[1].Value : null
            };
        }

        /// <summary>
        /// Hashes the whole file and compares lowercase hex, so the case of the expected value does
        /// not matter. A blank expected hash or a missing file returns false.
        /// </summary>
        private static bool VerifyFileSha256(string filePath, string expectedSha256)
        {
            if (string.IsNullOrWhiteSpace(expectedSha256) || !File.Exists(filePath))
            {
                return false;
            }

            using (var fs = File.OpenRead(filePath))
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                var hash = sha.ComputeHash(fs);
                // BitConverter yields "AB-CD-..."; removing the dashes and lowercasing gives the
                // 64-character form that is compared with the manifest value.
                string actual = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                return string.Equals(actual, expectedSha256.ToLowerInvariant(), StringComparison.Ordinal);
            }
        }
    }
}
