// Stand-in for the small parts of the Android platform that the app uses (runtime, OS, provider,
// preferences, graphics, text, net, util): not Android itself. Values live in the device folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidStub;

namespace Android
{
    /// <summary>
    /// The framework's own resource ids, with Android's values.
    /// </summary>
    public static class Resource
    {
        public static class Style
        {
            public const int ThemeHolo = 16973931;
            public const int ThemeHoloLight = 16973934;
            public const int ThemeDeviceDefault = 16974120;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }

        public static class Id
        {
            public const int List = 16908298;
            public const int Text1 = 16908308;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Honeycomb = 11,
        IceCreamSandwich = 14,
        Kitkat = 19
    }

    public static class Build
    {
        public static string Serial
        {
            // Always null in this stub, while Android's Build.Serial gives a string, "unknown"
            // where the serial cannot be read.
            get { return null; }
        }

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                // Fixed at Kitkat (19) here, whereas Android reports the device's own API level.
                get { return BuildVersionCodes.Kitkat; }
            }
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get { return new Java.IO.File(Path.Combine(Device.Current.Folder, "sdcard")); }
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // Only android_id gives a value, taken from the device. Any other name gives null,
                // even for settings that Android keeps.
                return name == AndroidId ? Device.Current.AndroidId : null;
            }
        }
    }
}

namespace Android.Content
{
    public class ContentResolver
    {
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
        {
            return new SharedPreferences(Path.Combine(Device.Current.Folder, "shared_prefs.txt"));
        }
    }

    /// <summary>
    /// Keeps the values as key and value, one tab-separated pair a line.
    /// </summary>
    class SharedPreferences : Android.Content.ISharedPreferences, Android.Content.ISharedPreferencesEditor
    {
        readonly string m_File;
        readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();

        public SharedPreferences(string file)
        {
            m_File = file;
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file).Where(l => l.Contains('\t')))
                    m_Values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
        }

        public string GetString(string key, string defValue)
        {
            return m_Values.TryGetValue(key, out var value) ? value : defValue;
        }

        public Android.Content.ISharedPreferencesEditor Edit()
        {
            // Unlike Android, the editor is this same object, so GetString already sees a
            // PutString before Apply is called.
            return this;
        }

        public Android.Content.ISharedPreferencesEditor PutString(string key, string value)
        {
            m_Values[key] = value;
            return this;
        }

        public void Apply()
        {
            // Rewrites the whole file synchronously, while Android's Apply writes to disk in the
            // background.
            File.WriteAllLines(m_File, m_Values.Select(p => p.Key + "\t" + p.Value));
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 32,
        Orientation = 128
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(Device.Current.AppDir, "Assets", fileName));
        }
    }

    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get { return new Android.Util.DisplayMetrics(); }
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int DensityDpi
        {
            // Always 160 (medium density) here, while Android reports the screen's own density.
            get { return 160; }
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string m_Text;

        Uri(string text)
        {
            m_Text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return m_Text;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        TextVariationPassword = 128
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b) : this(255, r, g, b)
        {
        }

        Color(int a, int r, int g, int b)
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color Argb(int a, int r, int g, int b)
        {
            return new Color(a, r, g, b);
        }

        public static Color Black => new Color(0, 0, 0);
        public static Color DarkGray => new Color(68, 68, 68);
        public static Color LightGray => new Color(204, 204, 204);
    }

    public class Bitmap
    {
        internal Bitmap(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Reads Resources/drawable/NAME.png, NAME being the app's name for the id.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            string name = Device.Current.ResourceName("Drawable", id);
            string file = Path.Combine(Device.Current.AppDir, "Resources", "drawable", name + ".png");
            if (name == null || !File.Exists(file))
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return new Bitmap(File.ReadAllBytes(file));
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Graphics.Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Android.Graphics.Bitmap Bitmap { get; }
        public Android.Views.GravityFlags Gravity { get; set; }
    }
}
