/*
 * Restores the UI culture from the registry, or saves the current culture there when none is
 * stored, before loading localised text. It then creates the main window and its controller and
 * runs the message loop. A first argument that passes the recording-file check makes the
 * controller start in replay, and a failing argument gives the normal start.
 */
using TalbeNia.Shared;
using TalbeNia.Service;
using TalbeNia.View;
using System;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using TalbeNia.Controller;

namespace TalbeNia.Controller
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            CultureInfo ci = ConfigurationRegistry.GetLocaleRegistry("Software\\S-NET pro\\Locale");
            if(ci == null)
            {
                ConfigurationRegistry.SetLocateRegistry("Software\\S-NET pro\\Locale", Thread.CurrentThread.CurrentCulture);
                ci = Thread.CurrentThread.CurrentCulture;              
            }
            else
            {
                // A saved locale sets only the UI culture, not the formatting culture.
                Thread.CurrentThread.CurrentUICulture = ci;
            }
         LocalText lt = LocalText.GetInstance();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var mainFrame = new MainFrame();

            MainController mainController;
            
            // The first argument is taken as a recording file; an invalid one falls back to the
            // normal start.
            if (args.Length == 0)
            {
                mainController = new MainController(mainFrame);
            }
            else
            {
                if (FileControl.ValidDVRFile(args[0]))
                    mainController = new MainController(mainFrame, args[0]);
                else
                    mainController = new MainController(mainFrame);
            }

            // Blocks until the main window closes.
            Application.Run(mainFrame);
            
            
        }



    }
}
