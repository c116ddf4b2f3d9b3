/*
 * Resolves a public method from a type name and a method name through reflection, caching each
 * successful lookup in a two-level dictionary keyed by type name, then by trimmed method name. A
 * cache hit returns early; a miss calls Type.GetType and GetMethod, logs and returns null on
 * failure, and stores the result when cacheMethod is true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

public static class ReflectionHandler {
    public static Dictionary<string, Dictionary<string, MethodInfo>> _publicStaticMethodList = new Dictionary<string, Dictionary<string, MethodInfo>>();

    public static MethodInfo GetPublicMethodInfo(string type, string methodName, bool isMethodStatic = true, bool cacheMethod = true) {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        // Only the method name is trimmed, so a type name with stray spaces gets its own cache
        // key.
        methodName = methodName.Trim();
        Dictionary<string, MethodInfo> methodList;
        if (_publicStaticMethodList.TryGetValue(type, out methodList)) {
            MethodInfo value;
            if (methodList.TryGetValue(methodName, out value)) {
                stopwatch.Stop();
                return value;
            }
        }

        Type t = Type.GetType(type);
        if (t == null) {
            PSGameUtil.LoggerError("ReflectionHandler", "GetPublicStaticMethodInfo", "Class '" + type + "' not found");
            return null;
        }

        // The non-static form searches public instance and static members alike; both forms throw
        // AmbiguousMatchException when overloads share the name.
        MethodInfo method = isMethodStatic ?
            t.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public) : t.GetMethod(methodName);
        if (method == null) {
            PSGameUtil.LoggerError("ReflectionHandler", "GetPublicStaticMethodInfo", "Method '" + methodName + "' not found in class '" + t.Name + "'");
            return null;
        }

        if (cacheMethod && method != null) {
            // methodList is still null here only when the type had no cache entry yet.
            if (methodList == null) {
                methodList = new Dictionary<string, MethodInfo>();
                _publicStaticMethodList.Add(type, methodList);
            }
            methodList.Add(methodName, method);
        }
        stopwatch.Stop();
        return method;
    }

}
