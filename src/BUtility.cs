using System;
using System.Collections.Generic;
using System.Linq;

namespace BUtility {

    // One shared instance of T, made on first use.
    public class Singleton<T> where T : class, new() {
        private static T Instance;

        public static T Inst {
            get {
                if (Instance == null) {
                    Instance = new T();
                }
                return Instance;
            }
        }

        // The next use of Inst makes a fresh instance.
        public static void ClearInstance() {
            Instance = null;
        }
    }

    public static class EnumUtil {
        // Every value of the enum T, in declaration order.
        public static IEnumerable<T> GetValues<T>() {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
