using System;
using System.IO;
using System.Collections;
using System.Reflection;

namespace com.obnetia.util
{
  using System.Runtime.Serialization;
  using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
  /// <summary>
  /// This class simplifies serialisation, so that large
  /// files of arbitrary objects types can be read/write
  /// without the need for any global structure.
  /// </summary>
  /// <remarks>All write/read operations are sequential, i.e.
  /// only random access over the actual objects are possible.
  /// The interface requires a dummy binder to map objects to their classes.</remarks>
  /// <example>Write objects to disk:
  /// <code>
  /// using (Stream f = System.IO.File.Open("datastream.dat", FileMode.Create)) {
  ///   FileFormat.Serialize(f,Names,DATA);
  ///   f.Close();
  /// }
  ///</code>
  /// Read the objects from disk:
  /// <code>
  ///  string[] tagarr=new string[]{"nameArray","metadata","data"};
  ///  using (Stream f = System.IO.File.Open("datastream.dat", FileMode.Open)) {
  ///  object[] objects=FileFormat.DeSerialize(f,tagarr);
  ///  return objects;
  ///  }
  ///  </code></example>
  public class FileFormat
    {
    public FileFormat()
      {}
    /// <summary>
    /// Writes a list of objects to disk, using the BinaryFormatter.
    /// </summary>
    /// <param name="fout">A fileream pointer</param>
    /// <param name="objectNames">The name of the objects, which is set as the reference/tag for the object. Use this when extracting object from disk.</param>
    /// <param name="objects">The actual objects to be serialised</param>
    /// <returns>True if succesful, else false.</returns>
    public static bool Serialize(Stream fout,string[] objectNames,object[] objects) {
      BinaryFormatter Bf=new BinaryFormatter();
      bool ok=true;
      for (int i=0;i<objectNames.Length;i++) {
        Bf.Serialize(fout,objectNames[i]);
        try {
          // Written to the stream only once whole, so a failure leaves no partial object behind.
          MemoryStream whole=new MemoryStream();
          Bf.Serialize(whole,objects[i]);
          whole.WriteTo(fout);
        }
        catch (Exception e) {
          System.Console.WriteLine("Unable to serialise "+objectNames[i]);
          System.Console.WriteLine(e.StackTrace);
          Bf.Serialize(fout,"ERROR");
          ok=false;
        }
      }
      return ok;
    }

    /// <summary>
    /// Reads a list of objects from disk.
    /// </summary>
    /// <param name="f">A stream pointer</param>
    /// <param name="objectNames">The object names/tags, which must adhere to the order in which the objects were written to disk.</param>
    /// <returns>An array of objects. If an objectname in the objectNames array is not found in the file, it will be assigned null.</returns>
    public static object[] DeSerialize(Stream f,string[] objectNames) {
      BinaryFormatter Bf=new BinaryFormatter();
      Bf.AssemblyFormat = FormatterAssemblyStyle.Simple;
      Bf.Binder=new GeneralAssemblyBinder();
      Hashtable objh=new Hashtable();
      bool ok=true;
      for (int i=0;i<objectNames.Length;i++) {
        objh.Add(objectNames[i],null);
      }
      string s=null;
      object o;
      while (ok) {
        try {
          s=null;
          s=(string)Bf.Deserialize(f);
          if (s==null) {
            ok=false;
            break;
          }
          o=Bf.Deserialize(f);
          if (!(o is DummyObject) && !"ERROR".Equals(o)) {
            if (objh.ContainsKey(s)) {
              objh.Remove(s);
              objh.Add(s,o);
            }
          }
        } catch (Exception) {
          // Otherwise ignore this... (it was not possible to deserialize a certain object)
          if (s==null) {
            ok=false;
          }
        }
      }
      object[] objs=new object[objectNames.Length];
      for (int i=0;i<objectNames.Length;i++) {
        if (objh.ContainsKey(objectNames[i]))
          objs[i]=objh[objectNames[i]];
      }
      return objs;
    }

    /// <summary>
    /// This method deserializes all objects from a stream and returns the objects as a two
    /// dimention array, where the first dimention is the index of the object pair,
    /// where [i][0] contains the stored tag for the object, and [i][1] contains the
    /// actual deserialised object.
    /// </summary>
    /// <param name="f">A stream pointer</param>
    /// <returns>An object array as described</returns>
    public static object[][] DeSerialize(Stream f) {
      BinaryFormatter Bf=new BinaryFormatter();
      Bf.AssemblyFormat = FormatterAssemblyStyle.Simple;
      Bf.Binder=new GeneralAssemblyBinder();
      Hashtable objh=new Hashtable();
      bool ok=true;

      ArrayList tagarraylist=new ArrayList();
      string s=null;
      object o;
      while (ok) {
        try {
          s=null;
          s=(string)Bf.Deserialize(f);
          if (s==null) {
            ok=false;
            break;
          }
          o=Bf.Deserialize(f);
          if (o is DummyObject || "ERROR".Equals(o)) {
            objh.Add(s,null);
          } else {
            objh.Add(s,o);
          }
          // Listed only once its tag is in the table, so a repeated tag is skipped.
          tagarraylist.Add(s);
        } catch (Exception) {
          // Otherwise ignore this... (it was not possible to deserialize a certain object)
          if (s==null) {
            ok=false;
          }
        }
      }

      object[][] obja=new object[objh.Keys.Count][];
      int count=0;
      foreach (string str in tagarraylist) {
        obja[count]=new object[2];
        obja[count][0]=str; 
        obja[count][1]=objh[str];
        count++;
      }
      return obja;
    }
  }

  // Used to ignore incorrect serialisations.

  /// <summary>
  /// This is a dummy object, used when serialised objects cannot be located.
  /// </summary>
  [Serializable]
  public class DummyObject : ISerializable {
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {}
    private DummyObject(SerializationInfo info, StreamingContext context) {}
  }

  /// <summary>
  /// This binder maps serialised objects to their class types,
  /// or to DummyObject if the classtype cannot be located.
  /// This is usefull if a serialised objects is continually
  /// renamed before serialisation.
  /// Only this program's own types, and plain values, strings, Hashtables and ArrayLists
  /// (or arrays of them) of the core library, are located; any other type reads as a DummyObject.
  /// </summary>
  public class GeneralAssemblyBinder : SerializationBinder {
    public override Type BindToType(string assemblyName, string typeName) {
      Type obj=Type.GetType(typeName);
      Type element=obj;
      while (element!=null && element.IsArray)
        element=element.GetElementType();
      if (element!=null && element.Assembly!=typeof(GeneralAssemblyBinder).Assembly && !(element.Assembly==typeof(object).Assembly
          && (element.IsPrimitive || element==typeof(string) || element==typeof(object) || element==typeof(Hashtable) || element==typeof(ArrayList))))
        obj=null;
      if (obj!=null) 
        return obj;
      obj=ReadEmbedded.getType(typeName);
      if (obj!=null)
        return obj;
      obj=Type.GetType("com.obnetia.util.DummyObject");
      return obj;
    }
  }
}
