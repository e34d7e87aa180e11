/*
 * Runs the update as soon as the window loads and mirrors each progress report onto the bar and
 * two text blocks. When the update returns, it forces the display to 100%, starts the main
 * executable and shuts the application down.
 */
using System;
using System.Windows;

namespace UpdaterApp
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var progress = new Progress<UpdateProgress>(p =>
            {
                // The Progress instance is created on the UI thread, so this callback already runs
                // there, and the Invoke executes synchronously at Send priority.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ProgressBar.Value = p.Percent;
                    StatusText.Text = p.Status;
                    PercentText.Text = $"{p.Percent}%";
                }), System.Windows.Threading.DispatcherPriority.Send);
            });

            // If the update throws, for example on a failed HTTP status, the lines below never
            // run; if it returns early after a dialog, the main executable is still launched.
            await UpdaterLogic.UpdateAsync(progress);

            // 100%に強制的に設定して "起動中..." を表示
            ProgressBar.Value = 100;
            StatusText.Text = "起動中...";
            PercentText.Text = "100%";

            // Main.exe を起動
            UpdaterLogic.LaunchMainExe();

            // プロセスを終了
            Application.Current.Shutdown();
        }
    }
}
