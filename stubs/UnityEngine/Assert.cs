// Stand-in for Unity's UnityEngine.Assertions.Assert: failed checks are logged as Unity does (raiseExceptions throws instead).
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string message, string userMessage)
        {
            if (raiseExceptions) throw new AssertionException(message, userMessage);
            Debug.LogAssertion(userMessage == null ? message : message + "\n" + userMessage);
        }

        public static void IsTrue(bool condition) { if (!condition) Fail("Value was False", null); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) { if (condition) Fail("Value was True", null); }
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
        public static void IsNull<T>(T value, string message) where T : class
        {
            bool isNull = value is Object ? (Object)(object)value == null : value == null;
            if (!isNull) Fail("Value was not Null", message);
        }
        public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            bool isNull = value is Object ? (Object)(object)value == null : value == null;
            if (isNull) Fail("Value was Null", message);
        }
        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        public static void AreEqual<T>(T expected, T actual, string message) { if (!Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " Actual: " + actual, message); }
        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        public static void AreNotEqual<T>(T expected, T actual, string message) { if (Equals(expected, actual)) Fail("Values are equal: " + actual, message); }
        public static void AreApproximatelyEqual(float expected, float actual) { AreApproximatelyEqual(expected, actual, 1E-05f, null); }
        public static void AreApproximatelyEqual(float expected, float actual, float tolerance) { AreApproximatelyEqual(expected, actual, tolerance, null); }
        public static void AreApproximatelyEqual(float expected, float actual, string message) { AreApproximatelyEqual(expected, actual, 1E-05f, message); }
        public static void AreApproximatelyEqual(float expected, float actual, float tolerance, string message) { if (Math.Abs(actual - expected) > tolerance) Fail("Values are not close enough. Expected: " + expected + " Actual: " + actual, message); }
    }
}
