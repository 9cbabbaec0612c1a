/*
 * Backs the file-association settings page with a fixed list of video extensions the user can
 * check, and two commands that act on it. SelectAllCommand marks every entry checked. ApplyCommand
 * joins the checked extensions and passes them, with this assembly's path, to a batch script under
 * Assets. Under UWP, or when the script is missing, it shows a message box instead. Both commands
 * read ExtensionCollection only when they run, so the collection can be assigned after them in the
 * constructor.
 */
using FirstFloor.ModernUI.Presentation;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace PeldeRen.Client.Pages.Settings
{
    public class FileAssociationViewModel : InjectedNotifyPropertyChanged
    {
        public FileAssociationViewModel()
        {
            // The lambda is async so the message-box events can be awaited before the command
            // returns.
            ApplyCommand = new RelayCommand(async a =>
            {
                // A UWP install stops here and shows a message box; the script is never looked for
                // or started.
                if (App.IsUwp)
                {
                    await EventBaseExtension.Invoke(new MessageBoxEvent("请先决抻、ｓ然后再尝试", "UWP无法创建文件关联", System.Windows.MessageBoxButton.OK));
                    return;
                }
                // The relative path is resolved against the process's current working directory,
                // not necessarily the executable's folder.
                if (File.Exists(@".\Assets\RegisterBatFile.bat"))
                {
                    try
                    {
                        System.Diagnostics.ProcessStartInfo oInfo = new System.Diagnostics.ProcessStartInfo();
                        oInfo.FileName = @".\Assets\RegisterBatFile.bat";
                        // For example, with .flv and .mp4 checked this gives: rf .flv;.mp4 "<path
                        // of this assembly>". If nothing is checked, Aggregate throws on the empty
                        // sequence, and the catch below ends the command without starting the
                        // script.
                        oInfo.Arguments = string.Format("rf {0} \"{1}\"", this.ExtensionCollection.Where(e => e.IsChecked).Select(e => e.Extension).Aggregate((s1, s2) => s1 + ";" + s2), System.Reflection.Assembly.GetExecutingAssembly().Location);
                        System.Diagnostics.Process.Start(oInfo);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    await EventBaseExtension.Invoke(new MessageBoxEvent("请先决抻、ｓ然后再尝试", "找不到.\\Assets\\RegisterBatFile.bat", System.Windows.MessageBoxButton.OK));
                }
            });
            // This only sets entries to checked; nothing here clears them.
            SelectAllCommand = new RelayCommand(a =>
            {
                foreach (var item in ExtensionCollection)
                {
                    item.IsChecked = true;
                }
            });
            // There are thirteen entries, each pairing an extension with the description text
            // shown for it; their order is the order they are joined in the script arguments.
            ExtensionCollection = new System.Collections.ObjectModel.ObservableCollection<ExtensionInfo>()
            {
                new ExtensionInfo()
                {
                    Extension = ".flv",
                    TypeIntro = @"Flash 视频文件 (.flv)"
                },
                new ExtensionInfo()
                {
                    Extension = ".hlv",
                    TypeIntro = @"Hash 视频文件 (.hlv)"
                },
                new ExtensionInfo()
                {
                    Extension = ".mp4",
                    TypeIntro = @"MPEG-4 Part 14 文件 (.mp4)"
                },
                new ExtensionInfo()
                {
                    Extension = ".wmv",
                    TypeIntro = @"Windows Media 视频文件 (.wmv)"
                },
                new ExtensionInfo()
                {
                    Extension = ".avi",
                    TypeIntro = @"AVI 视频文件 (.avi)"
                },
                new ExtensionInfo()
                {
                    Extension = ".mkv",
                    TypeIntro = @"Matroska 数码视频文件 (.mkv)"
                },
                new ExtensionInfo()
                {
                    Extension = ".rmvb",
                    TypeIntro = @"Real Networks 媒体文件 (.rmvb)"
                },
                new ExtensionInfo()
                {
                    Extension = ".rm",
                    TypeIntro = @"Real Networks 媒体文件 (.rm)"
                },
                new ExtensionInfo()
                {
                    Extension = ".ram",
                    TypeIntro = @"Real Networks 媒体文件 (.ram)"
                },
                new ExtensionInfo()
                {
                    Extension = ".mov",
                    TypeIntro = @"QuickTime 电影文件 (.mov)"
                },
                new ExtensionInfo()
                {
                    Extension = ".ts",
                    TypeIntro = @"MPEG 传输数据流 (.ts)"
                },
                new ExtensionInfo()
                {
                    Extension = ".mpeg",
                    TypeIntro = @"MPEG 视频文件 (.mpeg)"
                },
                new ExtensionInfo()
                {
                    Extension = ".mpg",
                    TypeIntro = @"MPEG 视频文件 (.mpg)"
                },
            };
        }

        public System.Windows.Input.ICommand ApplyCommand { get; set; }

        public System.Windows.Input.ICommand SelectAllCommand { get; set; }

        /// <summary>
        /// The property has a public setter, and a collection assigned later is the one both
        /// commands use when they next run.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ExtensionInfo> ExtensionCollection { get; set; }
    }
}
