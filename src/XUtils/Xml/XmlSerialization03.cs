/*
 * Converts objects to and from XML with XmlSerializer over streams, files, strings and embedded
 * resources. The file, string and resource methods only open or wrap a stream and delegate to
 * ClassToXmlStream or XmlStreamToClass. Those two catch exceptions and pass them to ShowException,
 * and reading returns default, which is null for the class types required here. Most failures
 * therefore reach callers as a null result or as missing output rather than as an exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace XUtils.Xml
{
    public class XmlSerialization03
    {
        /// <summary>
        /// Normal serializes straight to the stream with serializer defaults. Any other value goes
        /// through an XmlWriter: Format indents, Declaration keeps the XML declaration, and NewLine
        /// makes the line break "\n" instead of an empty string.
        /// </summary>
        [Flags]
        public enum EnFormatParams { Normal = 0, Declaration = 1 << 0, NewLine = 1 << 1, Format = 1 << 2 }

        public static Boolean ShowExceptions { get; set; }


        public static void ClassToXmlStream<T>( Stream stream, T t, EnFormatParams param = EnFormatParams.Normal) where T : class, new()
        {
            try
            {
                if (param != EnFormatParams.Normal)
                {
                    XmlWriterSettings settings = new XmlWriterSettings
                    {
                        Indent = param.HasFlag(EnFormatParams.Format),
                        OmitXmlDeclaration = !param.HasFlag(EnFormatParams.Declaration),
                        NewLineChars = param.HasFlag(EnFormatParams.NewLine) ? "\n" : ""
                    };
                    settings.Encoding = Encoding.UTF8;

                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        // An empty namespace list keeps XmlSerializer from adding the xsi and xsd
                        // declarations to the root element; the Normal path keeps them.
                        XmlSerializerNamespaces ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
                        serializer.Serialize(writer, t, ns);
                    }
                } else
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(stream, t);
                }
            }
            catch (Exception e)
            {
                ShowException("ClassToXmlTextStream<T>", e.ToString());
            }
        }
        /// <summary>
        /// File.Create runs outside the try, so an unwritable path throws to the caller. It creates
        /// or truncates the file before serializing, so a failed serialization leaves a short or
        /// empty file.
        /// </summary>
        public static void ClassToXmlFile<T>( string filePathName, T t, EnFormatParams param = EnFormatParams.Normal) where T : class, new()
        {
            using (Stream stream = File.Create(filePathName))
            {
                try
                {
                    ClassToXmlStream<T>(stream, t, param);
                }
                catch (Exception e)
                {
                    ShowException("ClassToXmlFile<T>", e.ToString());
                }
            }
        }
        public static String ClassToXmlString<T>(T t, EnFormatParams param = EnFormatParams.Normal) where T : class, new()
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                try
                {
                    ClassToXmlStream<T>(memStream, t, param);
                    // The serializer leaves the position at the end of the stream; without
                    // rewinding, ReadToEnd would return an empty string. If serialization failed
                    // inside ClassToXmlStream, the result is whatever was written, possibly empty.
                    memStream.Position = 0;
                    return new StreamReader(memStream).ReadToEnd();
                }
                catch (Exception e)
                {
                    ShowException("ClassToXmlString<T>", e.ToString());
                    return String.Empty;
                }
            }
        }
        /// <summary>
        /// The outer catch covers File.OpenRead, so a missing or unreadable file gives null rather
        /// than an exception.
        /// </summary>
        public static T XmlFileToClass<T>( String filePathName) where T : class, new()
        {
            try
            {
                using (Stream stream = File.OpenRead(filePathName))
                {
                    try
                    {
                        return XmlStreamToClass<T>(stream);
                    }
                    catch (Exception e)
                    {
                        ShowException("XmlFileToClass<T>", e.ToString());
                        return default;
                    }
                }
            }
            catch { return default; }
        }
        /// <summary>
        /// The string is encoded as UTF-8 before parsing; a null str throws from GetBytes before
        /// the try is reached.
        /// </summary>
        public static T XmlStringToClass<T>(String str) where T : class, new()
        {
            using (Stream memStream = new MemoryStream(Encoding.UTF8.GetBytes(str)))
            {
                try
                {
                    return XmlStreamToClass<T>(memStream);
                }
                catch (Exception e)
                {
                    ShowException("XmlStringToClass<T>", e.ToString());
                    return default;
                }
            }
        }
        /// <summary>
        /// Any exception from creating the serializer or from deserializing is caught here and
        /// returned as default.
        /// </summary>
        public static T XmlStreamToClass<T>(Stream stream, Boolean showInvalidItems = false)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stream);
            }
            catch(Exception e)
            {
                ShowException("XmlTextStreamToClass<T>", e.ToString());
                return default;
            }
        }
        /// <summary>
        /// A resource name that is not found gives a null stream. The resulting deserialization
        /// error is caught in XmlStreamToClass and yields default.
        /// </summary>
        public static T ResourceLoadXmlClass<T>(Assembly assembly, String name) where T : class, new()
        {
            using (Stream stream = assembly.GetManifestResourceStream(name) )
            {
                try
                {
                    return XmlStreamToClass<T>(stream);
                }
                catch (Exception e)
                {
                    ShowException("ResourceLoadXmlClass<T>", e.ToString());
                    return default;
                }
            }
        }

        private static void ShowException( String classAndMethod, String text)
        {
             if (ShowExceptions)
            { 
                
            }
        }
    }
}
