// Stand-in for Xamarin.Android's Mono.Android: only the members that Vizinhos calls, run on the stand-in phone (Phone.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
    }

    public class ActionBar
    {
        public string Title { get; set; }
    }

    public class Fragment
    {
    }

    public class FragmentManager
    {
        internal readonly Dictionary<int, Fragment> Fragments = new Dictionary<int, Fragment>();

        public Fragment FindFragmentById(int id) => Fragments.GetValueOrDefault(id);
    }

    public class Activity : Context
    {
        internal static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        internal readonly List<View> Views = new List<View>();
        internal readonly Menu Menu = new Menu();

        public Activity()
        {
            ActionBar.Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
            MenuInflater = new MenuInflater(this);
        }

        public ActionBar ActionBar { get; } = new ActionBar();
        public FragmentManager FragmentManager { get; } = new FragmentManager();
        public MenuInflater MenuInflater { get; }

        internal void Create()
        {
            // Only OnCreate, always with a null bundle, and OnCreateOptionsMenu run here. Android
            // also calls OnStart and OnResume, and builds the options menu later.
            OnCreate(null);
            OnCreateOptionsMenu(Menu);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            Phone.Activities.Remove(this);
            if (Phone.Dialog?.Owner == this)
                Phone.Dialog = null;
        }

        public void FinishAffinity() => Phone.Activities.Clear();

        public void StartActivity(Type type) => Phone.Start(type);

        public void RunOnUiThread(Action action) => Phone.OnUiThread(action);

        public T FindViewById<T>(int id) where T : View => (T)Views.Find(view => view.Id == id);

        public void SetContentView(int layoutResID)
        {
            var groups = new Dictionary<XElement, List<Widget.RadioButton>>();
            // Only elements with an android:id become views here, kept in one flat list in
            // document order. Android inflates every element of the layout into a view tree.
            foreach (XElement element in LoadResource("Layout", layoutResID, "layout", "axml").DescendantsAndSelf())
            {
                string id = (string)element.Attribute(android + "id");
                if (id == null)
                    continue;
                string name = id.Substring(id.IndexOf('/') + 1);
                int value = (int)ResourceClass("Id").GetField(name).GetValue(null);
                if (element.Name.LocalName == "fragment")
                {
                    string fragment = ((string)element.Attribute("class")).Split('.').Last();
                    FragmentManager.Fragments[value] = (Fragment)Activator.CreateInstance(typeof(Fragment).Assembly.GetTypes().First(type => type.Name == fragment));
                    continue;
                }
                var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName, true));
                view.Id = value;
                view.Name = name;
                if (view is Widget.TextView text)
                    text.Text = (string)element.Attribute(android + "text") ?? "";
                if (view is Widget.RadioButton radio)
                {
                    // Radio buttons that share a parent element form one group here, whatever that
                    // parent is. On Android only a RadioGroup makes its buttons exclusive.
                    if (!groups.TryGetValue(element.Parent, out radio.Group))
                        groups[element.Parent] = radio.Group = new List<Widget.RadioButton>();
                    radio.Group.Add(radio);
                }
                Views.Add(view);
            }
        }

        Type ResourceClass(string kind) => GetType().Assembly.GetType(GetType().Namespace + ".Resource+" + kind, true);

        internal XElement LoadResource(string kind, int value, string folder, string extension)
        {
            string name = ResourceClass(kind).GetFields().First(field => (int)field.GetValue(null) == value).Name;
            using Stream stream = GetType().Assembly.GetManifestResourceStream($"{GetType().Namespace}.Resources.{folder}.{name}.{extension}");
            return XElement.Load(stream);
        }
    }

    public class AlertDialog
    {
        public class Builder
        {
            internal string Title, Message, Button;
            internal readonly Context Owner;
            EventHandler<DialogClickEventArgs> positive;

            public Builder(Context context) => Owner = context;

            public void SetTitle(string title) => Title = title;

            public void SetMessage(string message) => Message = message;

            public void SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Button = text;
                positive = handler;
            }

            /// <summary>
            /// Show returns nothing and only puts the builder on the phone's screen. Android's
            /// Builder.Show creates and returns an AlertDialog.
            /// </summary>
            public void Show() => Phone.Dialog = this;

            internal void Ok()
            {
                Phone.Dialog = null;
                positive?.Invoke(this, new DialogClickEventArgs());
            }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class JNIEnv
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
    }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}

namespace Android.Views
{
    public class View
    {
        internal string Name;

        public int Id { get; set; }

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public interface IMenu
    {
    }

    public interface IMenuItem
    {
        Java.Lang.ICharSequence TitleFormatted { get; }
    }

    class Menu : IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
    }

    class MenuItem : IMenuItem, Java.Lang.ICharSequence
    {
        internal string Title;

        public Java.Lang.ICharSequence TitleFormatted => this;

        public override string ToString() => Title;
    }

    public class MenuInflater
    {
        readonly App.Activity activity;

        internal MenuInflater(App.Activity activity) => this.activity = activity;

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (XElement item in activity.LoadResource("Menu", menuRes, "menu", "xml").Elements("item"))
                ((Menu)menu).Items.Add(new MenuItem { Title = (string)item.Attribute(App.Activity.android + "title") });
        }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public event EventHandler<Text.TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => text;
            set
            {
                text = value;
                TextChanged?.Invoke(this, new Text.TextChangedEventArgs());
            }
        }
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class ImageButton : View
    {
    }

    public class RadioButton : Button
    {
        internal List<RadioButton> Group;
        bool isChecked;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (value)
                    Group?.ForEach(radio => radio.isChecked = false);
                isChecked = value;
            }
        }
    }
}

namespace Android.Locations
{
    public class Address
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Geocoder
    {
        public Geocoder(Context context)
        {
        }

        public IList<Address> GetFromLocationName(string locationName, int maxResults)
        {
            // Names are looked up only in the embedded places.txt, one "name;latitude;longitude"
            // per line. A name must match whole, ignoring case, after the query is trimmed.
            // Android's Geocoder asks a geocoding service instead.
            using var reader = new StreamReader(typeof(Geocoder).Assembly.GetManifestResourceStream("places.txt"));
            return reader.ReadToEnd().Split('\n').Select(line => line.Split(';'))
                .Where(place => place.Length == 3 && string.Equals(place[0], locationName.Trim(), StringComparison.OrdinalIgnoreCase))
                .Take(maxResults)
                .Select(place => new Address { Latitude = double.Parse(place[1], CultureInfo.InvariantCulture), Longitude = double.Parse(place[2], CultureInfo.InvariantCulture) })
                .ToList();
        }
    }
}
