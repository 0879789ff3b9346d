using System.IO;
using System.Xml.Serialization;

public static class XmlUtil {
  /// <summary>
  /// Returns null where the file does not exist.
  /// </summary>
  public static T Deserialize<T>(string path) where T : class {
    if (!File.Exists(path)) {
      return null;
    }

    using (FileStream stream = File.OpenRead(path)) {
      return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
    }
  }
}
