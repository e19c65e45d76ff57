// Stand-in for the Java.* types that the app uses: not the Java bridge of Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object
    {
        readonly object m_Value;

        public Object()
        {
        }

        public Object(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Wraps a plain value, as an adapter hands out its items.
        /// </summary>
        internal Object(object value)
        {
            m_Value = value;
        }

        public override string ToString()
        {
            return m_Value != null ? m_Value.ToString() : base.ToString();
        }
    }

    public class SecurityException : System.Exception
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string m_Path;

        public File(string path)
        {
            m_Path = path;
        }

        public bool Exists()
        {
            return System.IO.File.Exists(m_Path) || System.IO.Directory.Exists(m_Path);
        }

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            System.IO.Directory.CreateDirectory(m_Path);
            return true;
        }

        public override string ToString()
        {
            return m_Path;
        }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
    }
}
