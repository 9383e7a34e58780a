using System;
using UnityEngine;
using System.Reflection;

namespace GalneTor
{
    /// <summary>
    /// Provides thread-safe singleton initialization for the target type such that
    /// the target type, which must have a non-public parameterless constructor,
    /// is instantiated in-line within a double-check lock.
    /// 
    /// The target class can have protected or private accessors so the programmer using the class cannot create instances.
    /// Enforcement for the singleton behavior is done dynamically upon initial access and throws an exception at run time.
    /// </summary>
    public class Singleton<T> where T : class
    {
        /// <summary>
        /// Each closed generic type T gets its own lock and instance, because static fields are per
        /// constructed type.
        /// </summary>
        private static object _lock = new System.Object();
        /// <summary>
        /// volatile lets the first unlocked null check see an instance fully published by another
        /// thread.
        /// </summary>
        private static volatile T _instance = null;

        /// <summary>
        /// Returns the singleton for the target type. The instance is created through the
        /// non-public parameterless constructor of the target type upon initial access.
        /// </summary>
        /// <exception cref="InvalidOperationException">If there is no accesible ctor for the target type.</exception>
        public static T GetInstance()
        {
            // Fast path skips the lock once created; the instance is never replaced afterwards.
            if (_instance == null)
            {
                // The check is repeated inside the lock, so a second thread that passed the outer
                // check takes the instance the first one made.
                lock (_lock)
                {
                    if (_instance != null) return _instance;
                    // See if the target type has a suitable ctor - if we get a match without an exception it does.
                    ConstructorInfo ctor = null;
                    Type type = typeof(T);
                    try
                    {
                        // Finds only a non-public instance constructor with no parameters; a
                        // public one is not matched and leaves ctor null.
                        ctor =
                            typeof(T).GetConstructor(
                                BindingFlags.Instance | BindingFlags.NonPublic,
                                null,
                                new Type[] { },
                                null
                            );
                    }
                    catch (Exception)
                    {
                        string msg = String.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", type.Name);
                        throw new InvalidOperationException(msg);
                    }

                    // There is a ctor but is it accessible? Ctors can be internal.
                    if (ctor == null || ctor.IsAssembly) // IsAssembly == Internal
                    {
                        string msg = String.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", type.Name);
                        throw new InvalidOperationException(msg);
                    }

                    // Invoke with null arguments matches the empty parameter list.
                    _instance = (T)ctor.Invoke(null);
                }
            }

            return _instance;
        }
    }
}
