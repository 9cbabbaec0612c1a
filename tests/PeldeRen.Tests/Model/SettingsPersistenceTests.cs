using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Xunit;
using Zensatec.Configuration;

namespace PeldeRen.Tests.Model
{
    public class SettingsPersistenceTests
    {
        private int next = 1;

        [Fact]
        public void EveryGroupOfGlobalConfigSurvivesSaveAndLoad()
        {
            var directory = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
            var groups = typeof(GlobalConfig).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => p.PropertyType.GetGenericArguments()[0]).ToList();
            Assert.Equal(12, groups.Count);
            try
            {
                foreach (var group in groups)
                {
                    var managerType = typeof(ConfigurationManager<>).MakeGenericType(group);
                    var writer = Activator.CreateInstance(managerType, directory);
                    var settings = managerType.GetProperty("Config").GetValue(writer);
                    Fill(settings);
                    managerType.GetMethod("Save").Invoke(writer, null);

                    var reader = Activator.CreateInstance(managerType, directory);
                    var loaded = managerType.GetMethod("Load").Invoke(reader, null);

                    Assert.True(File.Exists(Path.Combine(directory, group.Name + ".xml")), group.Name);
                    Assert.NotSame(settings, loaded);
                    Assert.Equal(ToXml(settings), ToXml(loaded));
                }
            }
            finally
            {
                if (Directory.Exists(directory))
                    Directory.Delete(directory, true);
            }
        }

        private static string ToXml(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        // Gives every serialized member a value other than its default.
        private void Fill(object target)
        {
            foreach (var field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsInitOnly && !field.IsDefined(typeof(XmlIgnoreAttribute)))
                    field.SetValue(target, Sample(field.FieldType));
            }
            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanWrite && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(XmlIgnoreAttribute)))
                    property.SetValue(target, Sample(property.PropertyType));
            }
        }

        private object Sample(Type type)
        {
            var plain = Nullable.GetUnderlyingType(type) ?? type;
            var number = next++;
            if (plain == typeof(string))
                return "value " + number;
            if (plain == typeof(bool))
                return true;
            if (plain.IsEnum)
            {
                var values = Enum.GetValues(plain);
                return values.GetValue(values.Length - 1);
            }
            if (plain == typeof(Guid))
                return Guid.NewGuid();
            if (plain == typeof(DateTime))
                return new DateTime(2024, 5, 1, 12, 30, number % 60);
            if (plain.IsPrimitive)
                return Convert.ChangeType(number, plain);
            if (plain.IsArray)
            {
                var array = Array.CreateInstance(plain.GetElementType(), 2);
                array.SetValue(Sample(plain.GetElementType()), 0);
                array.SetValue(Sample(plain.GetElementType()), 1);
                return array;
            }
            var item = Activator.CreateInstance(plain);
            if (item is IList list)
                list.Add(Sample(plain.GetGenericArguments()[0]));
            else
                Fill(item);
            return item;
        }
    }
}
