/*
 * Static helpers that find per-assembly content objects in a shared settings table and read
 * monitor working areas.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using   System.Resources;
using   System.Windows.Media;
using System.Reflection;

using System.Windows.Forms;

namespace TotalCareSetup.Common.Utility
{
	/// <summary>
	/// Summary description for Utilities.
	/// </summary>
	public sealed class Utilities
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated; every member is static.
		/// </summary>
		private Utilities()
		{
        }
        public static IPillarContent GetPillarContentObject()
        {
            // GetCallingAssembly gives the assembly whose code called this method, so the lookup
            // is keyed on the caller rather than on this library.
            Assembly pillarAssembly = Assembly.GetCallingAssembly();
            string pillarAssemblyName = pillarAssembly.ManifestModule.ScopeName;

            return Utilities.GetPillarContentObject(pillarAssemblyName);
        }

        public static IPillarContent GetPillarContentObject(string pillarAssemblyName)
        {
            // For example, Backup.dll becomes Backup and is looked up as
            // TotalCareSetup.Backup.Content; the as cast yields null when the stored object is not
            // an IPillarContent.
            string pillarName = pillarAssemblyName;
            if (pillarName.EndsWith(".dll") == true)
            {
                pillarName = pillarName.Replace(".dll", "");
            }
            else if (pillarName.EndsWith(".exe") == true)
            {
                pillarName = pillarName.Replace(".exe", "");
            }

            return Utils.m_GlobalSettings[String.Format("TotalCareSetup.{0}.Content", pillarName)] as IPillarContent;
        }
         
        public static void SetPillarContentObject(IPillarContent content)
        {
            // The content is stored under PillarRootNode, so the overloads above find it only when
            // that value equals the key they build.
            Utils.m_GlobalSettings[content.PillarRootNode] = content;
        }

        public static System.Drawing.Rectangle GetWorkingAreaForPrimaryScreen()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
        }

        public static System.Drawing.Rectangle GetWorkingAreaForCurrentScreen(System.Windows.Window window)
        {
            // Position and size are truncated to whole numbers, and the screen is chosen from the
            // window's rectangle.
            System.Drawing.Rectangle tempRectangle = new System.Drawing.Rectangle((int)window.Left, (int)window.Top, (int)window.ActualWidth, (int)window.ActualHeight);
            return System.Windows.Forms.Screen.FromRectangle(tempRectangle).WorkingArea;
        }
    }
}
