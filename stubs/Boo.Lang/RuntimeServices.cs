// Stand-in for Boo.Lang.Runtime.RuntimeServices: the dynamic operators and conversions Boo-compiled code calls, done through reflection.
using System;
using System.Collections;
using System.Reflection;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        const BindingFlags StaticPublic = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        // ---- conversions ----

        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType == null)
                return value;
            if (toType.IsInstanceOfType(value))
                return value;
            MethodInfo conversion = FindConversion(value.GetType(), toType);
            if (conversion != null)
                return conversion.Invoke(null, new object[] { value });
            Type target = Nullable.GetUnderlyingType(toType) ?? toType;
            if (target.IsEnum && IsNumeric(value))
                return Enum.ToObject(target, value);
            if ((IsNumeric(value) || value is bool) && (target.IsPrimitive || target == typeof(decimal)))
                return Convert.ChangeType(value, target);
            if (value.GetType().IsEnum && (target.IsPrimitive || target == typeof(decimal)))
                return Convert.ChangeType(value, target);
            throw new InvalidCastException("Cannot convert " + value.GetType().FullName + " to " + toType.FullName + ".");
        }

        static MethodInfo FindConversion(Type from, Type to)
        {
            MethodInfo found = FindConversionOn(to, from, to);
            if (found == null)
                found = FindConversionOn(from, from, to);
            return found;
        }

        static MethodInfo FindConversionOn(Type owner, Type from, Type to)
        {
            foreach (MethodInfo m in owner.GetMethods(StaticPublic))
            {
                if (m.Name != "op_Implicit" && m.Name != "op_Explicit")
                    continue;
                if (!to.IsAssignableFrom(m.ReturnType))
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from))
                    return m;
            }
            return null;
        }

        public static bool ToBool(object value)
        {
            if (value == null)
                return false;
            if (value is bool)
                return (bool)value;
            if (value is string)
                return ((string)value).Length > 0;
            if (IsNumeric(value))
                return Convert.ToDouble(value) != 0.0;
            MethodInfo toBool = FindConversion(value.GetType(), typeof(bool));
            if (toBool != null)
                return (bool)toBool.Invoke(null, new object[] { value });
            return true;
        }

        public static char UnboxChar(object value)
        {
            if (value is char)
                return (char)value;
            return Convert.ToChar(value);
        }

        // ---- comparisons ----

        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (ReferenceEquals(lhs, rhs))
                return true;
            if (lhs != null && rhs != null && IsNumeric(lhs) && IsNumeric(rhs))
            {
                if (lhs is decimal || rhs is decimal)
                    return Convert.ToDecimal(lhs) == Convert.ToDecimal(rhs);
                return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
            }
            // A user-defined == (Unity objects: destroyed equals null; vectors: approximate) decides first.
            MethodInfo op = FindBinaryOperator("op_Equality", lhs, rhs);
            if (op != null)
                return ToBool(op.Invoke(null, new object[] { lhs, rhs }));
            if (lhs == null || rhs == null)
                return false;
            return lhs.Equals(rhs);
        }

        public static bool op_Member(object lhs, IEnumerable rhs)
        {
            if (rhs == null)
                return false;
            foreach (object item in rhs)
            {
                if (EqualityOperator(lhs, item))
                    return true;
            }
            return false;
        }

        // ---- arithmetic and concatenation ----

        public static string op_Addition(string lhs, string rhs)
        {
            return string.Concat(lhs, rhs);
        }

        public static string op_Addition(string lhs, object rhs)
        {
            return string.Concat(lhs, rhs);
        }

        public static string op_Addition(object lhs, string rhs)
        {
            return string.Concat(lhs, rhs);
        }

        public static Array AddArrays(Type elementType, Array lhs, Array rhs)
        {
            int lhsLength = lhs == null ? 0 : lhs.Length;
            int rhsLength = rhs == null ? 0 : rhs.Length;
            Array result = Array.CreateInstance(elementType, lhsLength + rhsLength);
            if (lhsLength > 0)
                Array.Copy(lhs, 0, result, 0, lhsLength);
            if (rhsLength > 0)
                Array.Copy(rhs, 0, result, lhsLength, rhsLength);
            return result;
        }

        // ---- members ----

        public static object GetProperty(object target, string name)
        {
            if (target == null)
                throw new NullReferenceException("Cannot read '" + name + "' of null.");
            Type type = target as Type ?? target.GetType();
            object instance = target is Type ? null : target;
            BindingFlags flags = BindingFlags.Public | BindingFlags.FlattenHierarchy | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            PropertyInfo property = type.GetProperty(name, flags);
            if (property != null && property.GetIndexParameters().Length == 0)
                return property.GetValue(instance, null);
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(instance);
            throw new MissingMemberException(type.FullName, name);
        }

        // ---- helpers ----

        static MethodInfo FindBinaryOperator(string name, object lhs, object rhs)
        {
            Type[] owners = new Type[] { lhs == null ? null : lhs.GetType(), rhs == null ? null : rhs.GetType() };
            foreach (Type owner in owners)
            {
                if (owner == null)
                    continue;
                foreach (MethodInfo m in owner.GetMethods(StaticPublic))
                {
                    if (m.Name != name)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 2 && Accepts(ps[0].ParameterType, lhs) && Accepts(ps[1].ParameterType, rhs))
                        return m;
                }
            }
            return null;
        }

        static bool Accepts(Type parameterType, object value)
        {
            if (value == null)
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            return parameterType.IsInstanceOfType(value);
        }

        static bool IsNumeric(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.Char:
                    return !value.GetType().IsEnum;
                default:
                    return false;
            }
        }
    }
}
