namespace taltaTro.Hurricane.InterOp.Reflection {
    using System.Collections.Generic;
    using System.IO;
    using System;
    using System.Reflection;

    /// <summary>
    /// This class dynamically resolves assemblies at runtime.
    /// </summary>
    public class ExternalTypeLoader<T> {
        private readonly string _path;
        private readonly string _patterns;
        private readonly object[] _ctor;
        public List<T> LoadedTypeInstances { get; internal set; }

        /// <summary>
        /// Use this constructor if you want to dynamically resolve multiyple files from a certain folder.
        /// The initialization will happen immediately
        /// </summary>
        public ExternalTypeLoader(string path, string patterns, params object[] ctor) {
            this._path = path;
            this._patterns = patterns;
            this._ctor = ctor;

            Initialize();
        }

        /// <summary>
        /// Use this constructor if you want to dynamically solve a single assembly.
        /// The given file is loaded immediately with TryLoadFromFile.
        /// </summary>
        public ExternalTypeLoader(string fileName, params object[] ctor) {
            _ctor = ctor;
            this.TryLoadFromFile(fileName);
        }

        /// <summary>
        /// Resolves recursively all assemblies
        /// </summary>
        void Initialize() {
            // A missing folder or invalid pattern throws here, and Initialize does not catch it,
            // so the constructor fails.
            string[] files = Directory.GetFiles(_path, _patterns, SearchOption.AllDirectories);

            List<T> typeInstances = new List<T>();
            foreach (string file in files)
                typeInstances.AddRange(CreateTypeInstance(file)); // call the helper function with every file

            // Assigned only after every file is processed, so the list is never seen half-filled.
            LoadedTypeInstances = typeInstances;
        }

        /// <summary>
        /// Load a certain Assembly and return all type instances implementing T.
        /// Use this function in construtor initialization for batch loading or if you want to resovlve a single assembly with TryLoadFromFile
        /// </summary>
        IEnumerable<T> CreateTypeInstance(string assemblyFile) {
            List<T> typeInstances = new List<T>(); // initialize an empty output List

            try {
                // Loading from the bytes keeps the file unlocked, but loading the same file again
                // yields a separate assembly with distinct types.
                Assembly assembly = Assembly.Load(File.ReadAllBytes(assemblyFile)); // we use Load function instead of LoadFrom because this prevents locking of dll files

                foreach (Type openedType in assembly.GetTypes()) {
                    // A class deriving from T, also through an intermediate class, or implementing T
                    // matches. A matching type that cannot be built with _ctor, such as an abstract
                    // class, is skipped and the rest of the assembly's types are still tried.
                    if (openedType == typeof(T) || openedType.IsSubclassOf(typeof(T)) || openedType.GetInterface(typeof(T).ToString()) != null) {
                        try {
                            var instance = Activator.CreateInstance(openedType, _ctor);
                            typeInstances.Add((T)instance);
                        }
                        catch (Exception) {
                        }
                    }
                }

                return typeInstances;
            }
            catch {
                // Assemblies may throw an exception when it's the wrong assembly type (i.e. This error can occur during reflection of bad metadata)
                return typeInstances; // if exception has been thrown, we want to return anyway all the the valid instances that have been linked up to this point
            }
        }

        /// <summary>
        /// This function can be called after an instance of ExternalLoader (of type T) has been created.
        /// It allows to add external assemblies at runtime.
        /// Use this function if you want to dynamically add external assemblies
        /// </summary>
        public IEnumerable<T> TryLoadFromFile(string fileName) {
            try {
                // The single-file constructor does not run Initialize, so the list is created on
                // the first load.
                if (LoadedTypeInstances == null) {
                    LoadedTypeInstances = new List<T>();
                }

                var found = this.CreateTypeInstance(fileName);

                LoadedTypeInstances.AddRange(found);

                // Holds only this file's instances, which are also now part of
                // LoadedTypeInstances.
                return found;
            }
            catch (Exception) {
                return null;
            }
        }
    }
}
