/*
 * Holds the saved puzzle state as a serializable object and writes or reads it whole with
 * BinaryFormatter at a fixed path under /sdcard. Coordinates sit in wrapper classes with plain
 * fields and implicit conversions to and from Unity vectors, so other code can assign Vector3Int
 * values directly. Load installs ArchiveBinder, which resolves only the listed types.
 */
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[System.Serializable]
public class Archive {
    /// <summary>
    /// Converting from Vector3Int copies the three ints; converting back yields either a Vector3Int
    /// or a Vector3 with the same values, e.g. (2,0,5) becomes (2f,0f,5f).
    /// </summary>
    [System.Serializable]
    public class Vector3IntSerializer
    {
        public int x;
        public int y;
        public int z;
        public Vector3IntSerializer(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public static implicit operator Vector3IntSerializer(Vector3Int v)
        {
            return new Vector3IntSerializer(v.x, v.y, v.z);
        }
        public static implicit operator Vector3Int(Vector3IntSerializer vs)
        {
            return new Vector3Int(vs.x, vs.y, vs.z);
        }
        public static implicit operator Vector3(Vector3IntSerializer vs)
        {
            return new Vector3(vs.x, vs.y, vs.z);
        }
    }

    [System.Serializable]
    public class Vector3Serializer
    {
        public float x;
        public float y;
        public float z;
        public Vector3Serializer(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public static implicit operator Vector3Serializer(Vector3 v)
        {
            return new Vector3Serializer(v.x, v.y, v.z);
        }
        public static implicit operator Vector3(Vector3Serializer vs)
        {
            return new Vector3(vs.x, vs.y, vs.z);
        }
    }

    // 存档放在公共目录，可能被换掉：只还原存档里本有的类型
    class ArchiveBinder : SerializationBinder
    {
        /// <summary>
        /// The HashSet fields also serialize their comparer, so the default comparer's runtime type
        /// must be listed too.
        /// </summary>
        static readonly System.Type[] types =
        {
            typeof(Archive), typeof(Vector3IntSerializer), typeof(HashSet<Vector3IntSerializer>),
            EqualityComparer<Vector3IntSerializer>.Default.GetType(),
        };

        /// <summary>
        /// Matches only on the full type name and ignores the assembly name; any other name makes
        /// Deserialize throw SerializationException, so Load throws instead of returning an
        /// archive.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            foreach (System.Type type in types)
            {
                if (type.FullName == typeName) return type;
            }
            throw new SerializationException("archive holds an unexpected type: " + typeName);
        }
    }

    public bool type;

    public int answerStep;
    public int[] answerIndexs;
    public int[] answerMoveDirs;

    public bool isFade;

    /// <summary>
    /// Each array has one slot per block, Common.BLOCK_NUM long.
    /// </summary>
    public Vector3IntSerializer[] positions = new Vector3IntSerializer[Common.BLOCK_NUM];

    public Vector3IntSerializer[] initPositions = new Vector3IntSerializer[Common.BLOCK_NUM];
    public HashSet<Vector3IntSerializer>[] initSpacesArr = new HashSet<Vector3IntSerializer>[Common.BLOCK_NUM];
    public HashSet<Vector3IntSerializer>[] spacesArr = new HashSet<Vector3IntSerializer>[Common.BLOCK_NUM];
    public bool[] hideStates = new bool[Common.BLOCK_NUM];

    public static string dirPath = "/sdcard/excalibur";
    public static string filePath = dirPath + "/archive.arc";

    /// <summary>
    /// Creates the directory if absent, then File.Create replaces any existing archive with this
    /// object's full state.
    /// </summary>
    public void Save()
    {
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(filePath);
        bf.Serialize(file, this);
        file.Close();
    }

    /// <summary>
    /// Returns null when no archive file exists; otherwise returns the deserialized object or
    /// throws.
    /// </summary>
    public static Archive Load()
    {
        if (File.Exists(filePath))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new ArchiveBinder();
            FileStream file = File.Open(filePath, FileMode.Open);
            Archive archive = (Archive)bf.Deserialize(file);
            file.Close();
            return archive;
        }
        return null;
    }
}
