using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Linq;

namespace BelviVo
{
    public class HelperAssemblies
    {

        public static void LoadOpenGLXamarin()
        {
            
        }

        public static string AllAssemblyInfos
        {
            get
            {
                var a = System.Reflection.Assembly.GetEntryAssembly();
              
               
                var name = a.FullName.Split(',')[0] + " " + a.FullName.Split(',')[1];
                var os = System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString();
                var osdesc = System.Runtime.InteropServices.RuntimeInformation.OSDescription;
                // Platform name from Native.Hardware followed by the architecture text, such as
                // "X64".
                var i = Native.Hardware.GetPlatformName() +" "+ os;
                
                var copyright = (a.GetCustomAttribute(typeof(System.Reflection.AssemblyCopyrightAttribute))
                             as System.Reflection.AssemblyCopyrightAttribute).Copyright;
                return string.Join(Environment.NewLine, new[] { name, i,  copyright });
            }
        }

        public static string AssemblyFullName
        {
            get
            {
                return System.Reflection.Assembly.GetEntryAssembly().FullName;
            }
        }
        public static string AssemblyName
        {
            get
            {
                // Text before the first comma of the full name, which is the simple assembly name.
                return AssemblyFullName.Split(',')[0];
            }
        }
        public static string AssemblyVersionString
        {
            get
            {
                return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        public static Version QvxAssemblyVersion
        {
            get
            {
                return System.Reflection.Assembly.GetEntryAssembly().GetName().Version;

            }
        }


    }
}
