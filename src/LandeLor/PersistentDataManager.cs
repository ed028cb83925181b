/*
 * Saves and loads serializable objects as files under Application.persistentDataPath, named by an
 * id, in binary, JSON or compressed JSON form. The public calls check bEnabled, optionally block
 * input by spawning UIBlockerLoader and pausing time, and then run the local serializer. That
 * serializer's callback unblocks input before passing on the result. The file work runs
 * synchronously, so the callback fires before the public call returns. Binary loads go through
 * SaveDataBinder, which limits the types the formatter may create.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Assets.SimpleZip;
using UnityEngine;
using LandeLor;

namespace LandeLor {
	[CreateAssetMenu(menuName = "LandeLor/Managers/PersistentDataManager")]
	public class PersistentDataManager : Manager<PersistentDataManager> {

		public static SaveTarget SaveTarget { get { return Instance.saveTarget; } set { Instance.saveTarget = value; } }

		private SaveTarget saveTarget;

		public bool bEnabled = false;
		public GameObject UIBlockerLoader;
		private GameObject UIBlockerLoaderInstance;

		void OnEnable() { }

		static PersistentDataManager GetInstance() {
			var i = Resources.FindObjectsOfTypeAll<PersistentDataManager>().FirstOrDefault();
			if (!i) { i = Resources.Load("PersistentDataManager") as PersistentDataManager; }
			return i;
		}

		protected override void Init() {
			saveTarget = SaveTarget.LOCAL;
		}

		/// <summary>
		/// Setting timeScale to 0 pauses time-scaled updates until UnblockUI restores it to 1.
		/// </summary>
		void BlockUI() {
			UIBlockerLoaderInstance = Instantiate(UIBlockerLoader);
			Time.timeScale = 0;
		}

		void UnblockUI() {
			Destroy(UIBlockerLoaderInstance);
			UIBlockerLoaderInstance = null;
			Time.timeScale = 1;
		}

		public void SavePersistentData<T>(T data, string id, SaveFormat saveFormat, Action<bool> callback, bool bBlockUI = true) where T : class, new() {

			// When the manager is disabled, the callback still fires, with false, and nothing is
			// blocked or written.
			if (!bEnabled) { Debug.Log(this + " is not enabled. Callback(false)"); callback(false); return; }
			
			if (bBlockUI) { BlockUI(); }
			
			if (saveTarget == SaveTarget.LOCAL) {
				SerializeLocal(data, id, saveFormat, (x) => {
					if (bBlockUI) { UnblockUI(); }
					callback(x);
				});
			}
		}

		public void LoadPersistentData<T>(string id, SaveFormat saveFormat, Action<T> callback, bool bBlockUI = true) where T : class, new() {
			
			if (!bEnabled) { Debug.Log(this + " is not enabled. Callback(null)"); callback(null); return; }

			if (bBlockUI) { BlockUI(); }

			if(saveTarget == SaveTarget.LOCAL) {
				DeserializeLocal<T>(id, saveFormat, (x) => {
					if (bBlockUI) { UnblockUI(); }
					callback(x);
				});
			}
		}

		internal void ClearPersistentData(string id) {
			if(saveTarget == SaveTarget.LOCAL) {
				ClearLocal(id);
			}
		}

		void SerializeLocal<T>(T data, string id, SaveFormat saveFormat, Action<bool> callback) where T : class, new() {
			
			string path = System.IO.Path.Combine(Application.persistentDataPath, id);
			
			// Any exception from the file work below is reported as false through the callback
			// instead of propagating.
			try {

				FileStream file;
				
				if (File.Exists(path) == false) { file = File.Create(path); file.Close(); }
				
				switch (saveFormat) {
					case SaveFormat.BINARY: {
							using (file = File.Open(path, FileMode.OpenOrCreate)) {
								BinaryFormatter binFormatter = new BinaryFormatter();
								binFormatter.Serialize(file, data); file.Close();
							}
							break;
						}

					case SaveFormat.JSON: {
							File.WriteAllText(path, SerializeJSONData(data)); break;
						}

					case SaveFormat.JSON_ZIPPED: {
							File.WriteAllText(path, Zip.CompressToString(SerializeJSONData(data))); break;
						}
				}
			} catch (Exception e) { callback(false); return; }
			callback(true);
		}

		void DeserializeLocal<T>(string id, SaveFormat saveFormat, Action<T> callback) where T : class, new() {

			string path = System.IO.Path.Combine(Application.persistentDataPath, id);

			T dataHolder = new T();

			// Any exception here, such as from a missing file in the JSON cases, ends in
			// callback(null).
			try {

				switch (saveFormat) {
					case SaveFormat.BINARY: {
							using (FileStream file = File.Open(path, FileMode.OpenOrCreate)) {
								BinaryFormatter bf = new BinaryFormatter();
								bf.Binder = new SaveDataBinder(typeof(T).Assembly);
								// A stored object of another type becomes null through the
								// as-cast. A missing file is created empty by OpenOrCreate, so
								// deserializing it throws and the callback gets null.
								dataHolder = bf.Deserialize(file) as T;
								file.Close();
							}
							break;
						}

					case SaveFormat.JSON: {
							dataHolder = DeserializeJSONData<T>(File.ReadAllText(path));
							break;
						}

					case SaveFormat.JSON_ZIPPED: {
							dataHolder = DeserializeJSONData<T>(Zip.Decompress(File.ReadAllText(path)));
							break;
						}
				}
			} catch (Exception e) { callback(null); return; }
			callback(dataHolder);
		}

		void ClearLocal(string id) {
			string path = System.IO.Path.Combine(Application.persistentDataPath, id);
			if (File.Exists(path)) { File.Delete(path); }
		}
		

		private string SerializeJSONData<T>(T data) where T : class, new() {
			return JsonUtility.ToJson(data);
		}

		/// <summary>
		/// Overwrites a fresh T, so fields that are absent from the JSON keep the values T's
		/// constructor gives them.
		/// </summary>
		private T DeserializeJSONData<T>(string json) where T : class, new() {
			T returnData = new T();
			JsonUtility.FromJsonOverwrite(json, returnData);
			return returnData;
		}

		class SaveDataBinder : SerializationBinder {

			readonly Assembly dataAssembly;

			public SaveDataBinder(Assembly dataAssembly) { this.dataAssembly = dataAssembly; }

			/// <summary>
			/// Every type named in the stream passes through here. An unresolvable or disallowed
			/// type throws SerializationException, which DeserializeLocal reports as a null result.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName) {
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsAllowed(type)) { throw new SerializationException("Type not allowed: " + typeName); }
				return type;
			}

			/// <summary>
			/// Checks arrays by their element type and generic types by each argument, and rejects
			/// any delegate first, even one declared in the data assembly. It then accepts types
			/// from T's assembly, primitives, enums, string, decimal, DateTime, TimeSpan,
			/// Nullable&lt;&gt;, and types in the core library's System.Collections.Generic
			/// namespace. For example, List&lt;int&gt; passes by the last rule, while
			/// Dictionary&lt;string, Action&gt; fails on Action.
			/// </summary>
			bool IsAllowed(Type type) {
				if (type.IsArray) { return IsAllowed(type.GetElementType()); }
				if (typeof(Delegate).IsAssignableFrom(type)) { return false; }
				if (type.IsGenericType) {
					foreach (Type arg in type.GetGenericArguments()) { if (!IsAllowed(arg)) { return false; } }
				}
				if (type.Assembly == dataAssembly) { return true; }
				if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan)) { return true; }
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) { return true; }
				return type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic";
			}
		}
	}
}
