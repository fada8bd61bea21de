// Stand-in for the Android platform's ResourcesProvider (the system text styles) and Deserializer
// (Application.Properties kept in the file PropertyStore.forms in the device's app data).
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(ResourcesProvider))]
[assembly: Dependency(typeof(Deserializer))]

namespace Xamarin.Forms.Platform.Android
{
    internal class ResourcesProvider : ISystemResourcesProvider
    {
        ResourceDictionary _dictionary;

        public IResourceDictionary GetSystemResources()
        {
            if (_dictionary != null)
                return _dictionary;

            _dictionary = new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = TextStyle(24),
                [Device.Styles.SubtitleStyleKey] = TextStyle(16),
                [Device.Styles.BodyStyleKey] = TextStyle(16),
                [Device.Styles.CaptionStyleKey] = TextStyle(12),
                [Device.Styles.ListItemTextStyleKey] = TextStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14)
            };
            return _dictionary;
        }

        /// <summary>
        /// Each style sets only a fixed font size, unlike Xamarin.Forms on Android, which reads the
        /// text styles from the Android theme's text appearances.
        /// </summary>
        static Style TextStyle(double fontSize) => new Style(typeof(Label))
        {
            Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } }
        };
    }

    internal class Deserializer : IDeserializer
    {
        const string PropertyStoreFile = "PropertyStore.forms";

        static string StorePath => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, PropertyStoreFile);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(StorePath))
                return Task.FromResult<IDictionary<string, object>>(null);

            using (var stream = File.OpenRead(StorePath))
            using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                if (stream.Length == 0)
                    return Task.FromResult<IDictionary<string, object>>(null);

                var dcs = new DataContractSerializer(typeof(Dictionary<string, object>));
                // A store that fails to deserialize throws here; Xamarin.Forms catches that and
                // returns null.
                return Task.FromResult((IDictionary<string, object>)dcs.ReadObject(reader));
            }
        }

        /// <summary>Written to a temporary file first, then moved over the store.</summary>
        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            properties = new Dictionary<string, object>(properties);
            var temporary = StorePath + ".tmp";
            using (var stream = File.Create(temporary))
            using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
            {
                var dcs = new DataContractSerializer(typeof(Dictionary<string, object>));
                dcs.WriteObject(writer, properties);
                writer.Flush();
            }

            if (File.Exists(StorePath))
                File.Delete(StorePath);
            File.Move(temporary, StorePath);
            return Task.CompletedTask;
        }
    }
}
