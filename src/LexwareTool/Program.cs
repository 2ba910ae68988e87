/*
 * Main stores the single Program instance in a static field, which Instance exposes, and hands
 * control to the framework's Run. Start enables visual styles, then loops: each round
 * reinitialises Globals with the root work item and shows LexwareDialog until it closes. The loop
 * repeats while Globals.boRestart stays true, so code running in the dialog must clear it for the
 * program to end. Any exception ends the loop and is shown in a message box.
 */
using System;
using System.Windows.Forms;
using Datev.Framework.ApplicationModel;
using Datev.Framework.WorkItemModel;

namespace LexwareTool
{
    /// <summary>
    /// The main program class.
    /// </summary>
    class Program : Application<WorkItem>
    {
        /// <summary>Holds the instance of this program.</summary>		
        private static Program _instance;

        public static Program Instance
        {
            get
            {
                return _instance;
            }
        }

        [STAThread]
        static void Main(string[] args)
        {
            _instance = new Program(args);
            _instance.Run();
        }

        public Program(string[] args)
        {
            ConfigurationProfile = new Datev.Framework.ConfigurationModel.AppConfigProfile();
            Setup.Name = "LEXWARETOOL";
        }

        protected override void Start()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Globals.boRestart = true;

                while (Globals.boRestart)
                {
                    Globals.Init(RootWorkItem);
                    Application.Run(new LexwareDialog(null));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
	}
}
