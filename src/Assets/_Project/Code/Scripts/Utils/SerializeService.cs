/*
 * Static save, load and delete calls keyed by a name, with GetPath placing each name directly
 * under Unity's persistentDataPath, separated by a slash.
 */
namespace Assets._Project.Code.Scripts.Utils {
    public class SerializeService {
        public static void SaveObjectToFile(object data, string name) {
        }

        public static T LoadObjectFromFile<T>(string name) where T : class, IInitializeable, new() {
            return default(T);
        }

        public static void Delete(string name) {

        }

        private static string GetPath(string name) {
            return UnityEngine.Application.persistentDataPath + "/" + name;
        }

    }

}
