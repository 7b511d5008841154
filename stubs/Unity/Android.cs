// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNIHelper) over a small in-memory Android device (StandIn.AndroidDevice) that answers the Java calls the project makes; any other call fails as a Java exception would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal string className;
        /// <summary>The Java object's state, by class: see AndroidDevice.</summary>
        internal object value;

        internal AndroidJavaObject() { }
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            value = AndroidDevice.Run(() => AndroidDevice.New(className, args), className, "<init>");
        }

        public void Call(string methodName, params object[] args) => Void(AndroidDevice.Run(() => AndroidDevice.Invoke(this, methodName, args), className, methodName), methodName);
        public T Call<T>(string methodName, params object[] args) => Result<T>(AndroidDevice.Run(() => AndroidDevice.Invoke(this, methodName, args), className, methodName), methodName);
        public T Get<T>(string fieldName) => Result<T>(AndroidDevice.Field(this, fieldName), fieldName, true);
        /// <summary>
        /// Each call hands out a new handle, even for the same object, and handles are cleared only
        /// on Reset; Unity instead returns the object's one JNI reference every time.
        /// </summary>
        public IntPtr GetRawObject() => AndroidDevice.Raw(this);
        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, which releases the Java object's global
        /// JNI reference.
        /// </summary>
        public void Dispose() { }

        /// <summary>The call's Java return type must fit T (a JNI signature is built from T), else no such method.</summary>
        internal T Result<T>(object r, string member, bool field = false)
        {
            if (r != AndroidDevice.VoidResult && r is T t) return t;
            if (r == null && default(T) == null) return default;
            if (r is AndroidJavaObject array && array.value is AndroidJavaObject[] items && typeof(T) == typeof(AndroidJavaObject[])) return (T)(object)items;
            throw field ? AndroidDevice.NoField(className, member) : AndroidDevice.NoMember(className, member);
        }
        internal void Void(object r, string member)
        {
            if (r != AndroidDevice.VoidResult) throw AndroidDevice.NoMember(className, member);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { this.className = AndroidDevice.Class(className); }

        public void CallStatic(string methodName, params object[] args) => Void(AndroidDevice.Run(() => AndroidDevice.InvokeStatic(className, methodName, args), className, methodName), methodName);
        public T CallStatic<T>(string methodName, params object[] args) => Result<T>(AndroidDevice.Run(() => AndroidDevice.InvokeStatic(className, methodName, args), className, methodName), methodName);
        public T GetStatic<T>(string fieldName) => Result<T>(AndroidDevice.StaticField(className, fieldName), fieldName, true);
    }

    public static class AndroidJNIHelper
    {
        public static T ConvertFromJNIArray<T>(IntPtr array)
        {
            AndroidJavaObject o = AndroidDevice.FromRaw(array);
            return o.Result<T>(o, "ConvertFromJNIArray");
        }
    }
}

namespace StandIn
{
    /// <summary>
    /// The phone's Android side. Java objects are AndroidJavaObjects whose value holds their state:
    /// Intent: IntentData; Uri: its string; Account: {name, type}; Rect: {left, top, right, bottom};
    /// File, FileOutputStream, FileInputStream, ParcelFileDescriptor, FileChannel: a file path;
    /// java.lang.Class: the class name; a Java array: AndroidJavaObject[].
    /// </summary>
    internal static class AndroidDevice
    {
        /// <summary>`keyboard H`: the on-screen keyboard covers H pixels.</summary>
        internal static int KeyboardHeight;
        /// <summary>The current activity's intent: the launch intent until another app shares files.</summary>
        static AndroidJavaObject intent = LaunchIntent();

        /// <summary>A new app run: launch intent without files, keyboard hidden.</summary>
        internal static void Reset()
        {
            KeyboardHeight = 0;
            intent = LaunchIntent();
            raw.Clear();
        }

        /// <summary>`intent FILE…`: another app shares these files; the intent's "files" extra holds their content URIs until the next share or removeExtra.</summary>
        internal static void Share(string[] files)
        {
            AndroidJavaObject[] uris = files.Select(f => J(ContentPrefix + string.Join("/", Path.GetFullPath(f).Split('/').Select(Uri.EscapeDataString)), "android.net.Uri")).ToArray();
            intent = NewIntent(null);
            ((IntentData)intent.value).extras["files"] = J(uris, "[Landroid.os.Parcelable;");
        }

        internal const string Activity = "com.unity3d.player.UnityPlayerActivity";
        /// <summary>The sharing app's FileProvider with a root path: content://AUTHORITY/root/ABSOLUTE/PATH.</summary>
        const string ContentPrefix = "content://standin.share.fileprovider/root";
        internal static readonly object VoidResult = new object();
        static readonly AndroidJavaObject activity = J(null, Activity);
        static readonly string[] classes = { "android.os.Build$VERSION", "android.os.StrictMode", "android.content.Intent", "android.net.Uri",
            "com.unity3d.player.UnityPlayer", "java.lang.Class", "android.accounts.AccountManager", "android.accounts.Account",
            "java.io.File", "java.io.FileOutputStream", "android.graphics.Rect", "java.nio.channels.Channels" };

        internal class IntentData
        {
            internal string action, type;
            internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        }
        static AndroidJavaObject NewIntent(string action) => J(new IntentData { action = action }, "android.content.Intent");
        static AndroidJavaObject LaunchIntent() => NewIntent("android.intent.action.MAIN");

        static AndroidJavaObject J(object value, string cls) => new AndroidJavaObject { value = value, className = cls };
        internal static AndroidJavaException Java(string message) => new AndroidJavaException(message);
        internal static AndroidJavaException NoMember(string cls, string member) => Java("java.lang.NoSuchMethodError: " + cls + "." + member);
        internal static AndroidJavaException NoField(string cls, string field) => Java("java.lang.NoSuchFieldError: " + cls + "." + field);

        /// <summary>Runs a call; a C# argument that does not fit the Java signature means no such method, as in JNI.</summary>
        internal static object Run(Func<object> call, string cls, string member)
        {
            try { return call(); }
            catch (Exception e) when (e is InvalidCastException || e is IndexOutOfRangeException) { throw NoMember(cls, member); }
            catch (NullReferenceException) { throw Java("java.lang.NullPointerException"); }
            catch (IOException e) { throw Java("java.io.IOException: " + e.Message); }
        }

        /// <summary>The argument as a Java object of the class, else no such method.</summary>
        static object Of(object arg, string cls) => arg is AndroidJavaObject o && o.className == cls ? o.value : throw new InvalidCastException();

        /// <summary>
        /// Only the class names in this list exist here, and any other name throws
        /// ClassNotFoundException, whereas a real device loads any class on its classpath.
        /// </summary>
        internal static string Class(string name) => classes.Contains(name) ? name : throw Java("java.lang.ClassNotFoundException: " + name);

        internal static object New(string cls, object[] a)
        {
            switch (Class(cls) + "/" + a.Length)
            {
                case "android.content.Intent/0": return new IntentData();
                case "android.graphics.Rect/0": return new int[4];
                case "android.accounts.Account/2": return new[] { (string)a[0], (string)a[1] };
                case "java.io.File/1": return (string)a[0];
                case "java.io.FileOutputStream/1":
                    string path = (string)Of(a[0], "java.io.File");
                    File.WriteAllBytes(path, new byte[0]);
                    return path;
                default: throw NoMember(cls, "<init>");
            }
        }

        internal static object StaticField(string cls, string field)
        {
            switch (cls + "." + field)
            {
                // This stub always gives API level 28, whereas on Android this field gives the
                // running device's API level.
                case "android.os.Build$VERSION.SDK_INT": return 28;
                case "android.content.Intent.ACTION_SEND": return "android.intent.action.SEND";
                case "android.content.Intent.EXTRA_STREAM": return "android.intent.extra.STREAM";
                case "android.content.Intent.EXTRA_TEXT": return "android.intent.extra.TEXT";
                case "com.unity3d.player.UnityPlayer.currentActivity": return activity;
                default: throw NoField(cls, field);
            }
        }

        internal static object Field(AndroidJavaObject self, string field)
        {
            if (self.className + "." + field == Activity + ".mUnityPlayer") return J(null, "com.unity3d.player.UnityPlayer");
            throw NoField(self.className, field);
        }

        internal static object InvokeStatic(string cls, string method, object[] a)
        {
            switch (cls + "." + method + "/" + a.Length)
            {
                case "android.os.StrictMode.disableDeathOnFileUriExposure/0": return VoidResult;
                case "android.net.Uri.parse/1": return J((string)a[0], "android.net.Uri");
                case "android.content.Intent.createChooser/2":
                    AndroidJavaObject chooser = NewIntent("android.intent.action.CHOOSER");
                    ((IntentData)chooser.value).extras["android.intent.extra.INTENT"] = a[0];
                    ((IntentData)chooser.value).extras["android.intent.extra.TITLE"] = (string)a[1];
                    return chooser;
                // As in Java, the channel of a plain FileInputStream is its own FileChannel.
                case "java.nio.channels.Channels.newChannel/1": return J(Of(a[0], "java.io.FileInputStream"), "java.nio.channels.FileChannel");
                case "java.lang.Class.forName/1": return J(Class((string)a[0]), "java.lang.Class");
                case "android.accounts.AccountManager.get/1": Of(a[0], Activity); return J(null, "android.accounts.AccountManager");
                default: throw NoMember(cls, method);
            }
        }

        internal static object Invoke(AndroidJavaObject self, string method, object[] a)
        {
            object v = self.value;
            switch (self.className + "." + method + "/" + a.Length)
            {
                case Activity + ".getIntent/0": return intent;
                case Activity + ".getContentResolver/0": return J(null, "android.content.ContentResolver");
                // The intent is only logged and no activity starts, unlike Android, which launches
                // the target app or shows the chooser.
                case Activity + ".startActivity/1": Debug.Log("startActivity: " + Describe((IntentData)Of(a[0], "android.content.Intent"))); return VoidResult;
                case Activity + ".moveTaskToBack/1":
                    Debug.Log("moveTaskToBack(" + (bool)a[0] + "): the app goes to the background");
                    Player.SendPause(true);
                    return true;
                case "com.unity3d.player.UnityPlayer.getView/0": return self;
                case "com.unity3d.player.UnityPlayer.getWindowVisibleDisplayFrame/1":
                    Of(a[0], "android.graphics.Rect");
                    ((AndroidJavaObject)a[0]).value = new[] { 0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height - KeyboardHeight };
                    return VoidResult;
                case "android.graphics.Rect.height/0": return ((int[])v)[3] - ((int[])v)[1];

                case "android.content.Intent.setAction/1": ((IntentData)v).action = (string)a[0]; return self;
                case "android.content.Intent.setType/1": ((IntentData)v).type = (string)a[0]; return self;
                case "android.content.Intent.putExtra/2": ((IntentData)v).extras[(string)a[0]] = a[1]; return self;
                case "android.content.Intent.removeExtra/1": ((IntentData)v).extras.Remove((string)a[0]); return VoidResult;
                case "android.content.Intent.getParcelableArrayExtra/1":
                    return ((IntentData)v).extras.TryGetValue((string)a[0], out object extra) && extra is AndroidJavaObject array && array.value is AndroidJavaObject[] ? array : null;
                case "android.net.Uri.toString/0": return (string)v;
                case "java.lang.Class.cast/1":
                    if (a[0] == null || ((AndroidJavaObject)a[0]).className == (string)v) return a[0];
                    throw Java("java.lang.ClassCastException: Cannot cast " + ((AndroidJavaObject)a[0]).className + " to " + v);

                // This stub accepts and ignores any mode string, whereas Android's
                // openFileDescriptor rejects a mode it cannot parse with IllegalArgumentException.
                case "android.content.ContentResolver.openFileDescriptor/2": _ = (string)a[1]; return J(SharedFile(a[0]), "android.os.ParcelFileDescriptor");
                case "android.content.ContentResolver.openInputStream/1": return J(SharedFile(a[0]), "java.io.FileInputStream");
                case "android.os.ParcelFileDescriptor.getStatSize/0": return new FileInfo((string)v).Length;
                case "java.io.FileOutputStream.getChannel/0": return J(v, "java.nio.channels.FileChannel");
                case "java.nio.channels.FileChannel.transferFrom/3":
                {
                    // Every call reads the whole source file from its start, whereas Java's
                    // transferFrom reads from the source channel's current position and advances
                    // it, so repeated transfers here resend the same leading bytes.
                    byte[] bytes = File.ReadAllBytes((string)Of(a[0], "java.nio.channels.FileChannel"));
                    long position = (long)a[1], count = (long)a[2];
                    using (var output = new FileStream((string)v, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        if (position > output.Length) return 0L;
                        int n = (int)Math.Min(count, bytes.Length);
                        output.Position = position;
                        output.Write(bytes, 0, n);
                        return (long)n;
                    }
                }
                // Closing does nothing here, so the object stays usable afterwards; in Java, a
                // closed stream or channel throws on later reads and writes.
                case "android.os.ParcelFileDescriptor.close/0":
                case "java.io.FileInputStream.close/0":
                case "java.io.FileOutputStream.close/0":
                case "java.nio.channels.FileChannel.close/0": return VoidResult;

                // The password argument is ignored and no caller check is made; Android stores the
                // password and requires the calling app to match the authenticator of the
                // account's type.
                case "android.accounts.AccountManager.addAccountExplicitly/3":
                {
                    string[] account = Account(a[0]);
                    List<StoredAccount> all = Accounts();
                    if (Find(all, account) != null) return false;
                    all.Add(new StoredAccount { name = account[0], type = account[1] });
                    Save(all);
                    return true;
                }
                case "android.accounts.AccountManager.getAccountsByType/1":
                    return J(Accounts().Where(s => s.type == (string)a[0])
                        .Select(s => J(new[] { s.name, s.type }, "android.accounts.Account")).ToArray(), "[Landroid.accounts.Account;");
                case "android.accounts.AccountManager.removeAccountExplicitly/1":
                {
                    List<StoredAccount> all = Accounts();
                    if (!all.Remove(Find(all, Account(a[0])))) return false;
                    Save(all);
                    return true;
                }
                case "android.accounts.AccountManager.getUserData/2":
                    return Find(Accounts(), Account(a[0]))?.userData.GetValueOrDefault((string)a[1]);
                case "android.accounts.AccountManager.setUserData/3":
                {
                    List<StoredAccount> all = Accounts();
                    StoredAccount stored = Find(all, Account(a[0]));
                    if (stored != null)
                    {
                        if (a[2] == null) stored.userData.Remove((string)a[1]);
                        else stored.userData[(string)a[1]] = (string)a[2];
                        Save(all);
                    }
                    return VoidResult;
                }
                default: throw NoMember(self.className, method);
            }
        }

        static string Describe(IntentData i)
        {
            if (i.action == "android.intent.action.CHOOSER")
                return "chooser \"" + i.extras.GetValueOrDefault("android.intent.extra.TITLE") + "\" for " + Describe((IntentData)Of(i.extras.GetValueOrDefault("android.intent.extra.INTENT"), "android.content.Intent"));
            object stream = i.extras.GetValueOrDefault("android.intent.extra.STREAM");
            return "action " + i.action + " type " + i.type + " uri " + (stream is AndroidJavaObject uri ? uri.value : "none");
        }

        /// <summary>The file behind a content URI of the sharing app's provider.</summary>
        static string SharedFile(object uriArg)
        {
            string uri = (string)Of(uriArg, "android.net.Uri");
            if (!uri.StartsWith(ContentPrefix + "/")) throw Java("java.io.FileNotFoundException: No content provider: " + uri);
            string path = Uri.UnescapeDataString(uri.Substring(ContentPrefix.Length));
            return File.Exists(path) ? path : throw Java("java.io.FileNotFoundException: " + uri);
        }

        // AccountManager: the accounts live in persistentDataPath/android-accounts.json, read on each call.
        internal class StoredAccount
        {
            public string name, type;
            public Dictionary<string, string> userData = new Dictionary<string, string>();
        }
        static string AccountFile => Path.Combine(UnityEngine.Application.persistentDataPath, "android-accounts.json");
        static List<StoredAccount> Accounts() => File.Exists(AccountFile) ? JsonConvert.DeserializeObject<List<StoredAccount>>(File.ReadAllText(AccountFile)) : new List<StoredAccount>();
        static void Save(List<StoredAccount> all)
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(AccountFile, JsonConvert.SerializeObject(all, Formatting.Indented));
        }
        static string[] Account(object arg) => arg == null ? throw Java("java.lang.IllegalArgumentException: account is null") : (string[])Of(arg, "android.accounts.Account");
        static StoredAccount Find(List<StoredAccount> all, string[] account) => all.FirstOrDefault(s => s.name == account[0] && s.type == account[1]);

        // GetRawObject / ConvertFromJNIArray: a handle per object handed out.
        static readonly Dictionary<IntPtr, AndroidJavaObject> raw = new Dictionary<IntPtr, AndroidJavaObject>();
        internal static IntPtr Raw(AndroidJavaObject o)
        {
            IntPtr handle = new IntPtr(raw.Count + 1);
            raw[handle] = o;
            return handle;
        }
        internal static AndroidJavaObject FromRaw(IntPtr handle) => raw.TryGetValue(handle, out AndroidJavaObject o) ? o : throw Java("java.lang.NullPointerException");
    }
}
