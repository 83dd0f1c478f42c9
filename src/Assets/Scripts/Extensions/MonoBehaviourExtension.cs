/*
 * Adds delayed calls to MonoBehaviour. Each public Invoke overload starts a coroutine on the given
 * behaviour; the coroutine waits the delay in scaled game time through WaitForSeconds and then
 * calls the target. The string overload finds a method by reflection on the behaviour's runtime
 * type. The typed delegate overloads box their arguments into an object array and call the
 * delegate through DynamicInvoke, while the plain Action overload calls it directly. The coroutine
 * belongs to the behaviour, so stopping its coroutines or destroying it also drops any pending
 * call.
 */
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
    public static class ExtensionMethods {
        /// <summary>
        /// The delay comes before the method name, the reverse of the built-in Invoke(string,
        /// float), so a float passed first selects this overload; options become the target
        /// method's argument list.
        /// </summary>
        public static void Invoke(this MonoBehaviour behaviour, float delay, String method, params object[] options) {
            behaviour.StartCoroutine(behaviour._invoke(method, delay, options));
        }
        static IEnumerator _invoke(this MonoBehaviour behaviour, String method, float delay,
                                   params object[] options) {

            yield return new WaitForSeconds(delay);

            // Public instance methods are tried first, then non-public instance ones; static
            // methods are never found, and an overloaded name makes GetMethod throw
            // AmbiguousMatchException.
            Type type = behaviour.GetType();
            MethodInfo methodInfo = type.GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            if (methodInfo == null)
                methodInfo = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            // A missing method is reported only after the delay has passed, as an exception thrown
            // inside the coroutine.
            if (methodInfo == null)
                throw new Exception("Method " + method + " not found!");
            // options must match the method's parameters in count and type, or MethodInfo.Invoke
            // throws.
            methodInfo.Invoke(behaviour, options);
        }

        public static void Invoke(this MonoBehaviour behaviour, float delay, Action method) {
            behaviour.StartCoroutine(behaviour._invokeAction(method, delay));
        }

        static IEnumerator _invokeAction(this MonoBehaviour behaviour, Action method,
                                         float delay) {
            yield return new WaitForSeconds(delay);
            method();
        }

        /// <summary>
        /// param is boxed into the params array when this call is made, so a value-type argument
        /// keeps the value it had at scheduling time.
        /// </summary>
        public static void Invoke<T>(this MonoBehaviour behaviour, float delay, Action<T> method, T param) {
            behaviour.StartCoroutine(behaviour._invokeAction(method, delay, param));
        }

        static IEnumerator _invokeAction<T>(this MonoBehaviour behaviour, Action<T> method,
                                            float delay, params object[] options) {

            yield return new WaitForSeconds(delay);

            // DynamicInvoke unpacks options back into the delegate's typed parameters; options
            // holds exactly the boxed arguments given to the matching Invoke overload.
            method.DynamicInvoke(options);
        }

        public static void Invoke<T1, T2>(this MonoBehaviour behaviour, float delay, Action<T1, T2> method,
                                          T1 param1, T2 param2) {
            behaviour.StartCoroutine(behaviour._invokeAction(method, delay, param1, param2));
        }

        static IEnumerator _invokeAction<T1, T2>(this MonoBehaviour behaviour,
                                                 Action<T1, T2> method, float delay, params object[] options) {
            yield return new WaitForSeconds(delay);

            method.DynamicInvoke(options);
        }

        public static void Invoke<T1, T2, T3>(this MonoBehaviour behaviour, float delay, Action<T1, T2, T3> method,
                                              T1 param1, T2 param2, T3 param3) {
            behaviour.StartCoroutine(behaviour._invokeAction(method, delay, param1, param2, param3));
        }

        static IEnumerator _invokeAction<T1, T2, T3>(this MonoBehaviour behaviour,
                                                     Action<T1, T2, T3> method, float delay, params object[] options) {
            yield return new WaitForSeconds(delay);

            method.DynamicInvoke(options);
        }

        public static void Invoke<T1, T2, T3, T4>(this MonoBehaviour behaviour, float delay,
                                                  Action<T1, T2, T3, T4> method, T1 param1, T2 param2, T3 param3, T4 param4) {
            behaviour
                .StartCoroutine(behaviour._invokeAction(method, delay, param1, param2, param3, param4));
        }

        static IEnumerator _invokeAction<T1, T2, T3, T4>(this MonoBehaviour behaviour,
                                                         Action<T1, T2, T3, T4> method, float delay, params object[] options) {
            yield return new WaitForSeconds(delay);

            method.DynamicInvoke(options);
        }
    }
}
