using System;
using System.Runtime.Serialization;

namespace LANREVO
{
    /// <summary>
    /// Lets a BinaryFormatter read only the data types that the booking and support services send:
    /// the types of this library and of LanteLio, colours and bitmaps, plain values, and arrays,
    /// collections and Nullable of allowed types. Any other type in the bytes, such as a delegate,
    /// throws SerializationException.
    /// </summary>
    public sealed class ServiceDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type lType = Type.GetType(typeName + ", " + assemblyName, false);
            if (lType == null || !isAllowed(lType))
                throw new SerializationException("Unexpected type in service data: " + typeName);
            return lType;
        }

        private static bool isAllowed(Type pType)
        {
            if (pType.IsArray)
                return isAllowed(pType.GetElementType());
            if (typeof(Delegate).IsAssignableFrom(pType))
                return false;
            foreach (Type lArgument in pType.GetGenericArguments())
            {
                if (!isAllowed(lArgument))
                    return false;
            }
            if (pType.Assembly == typeof(ServiceDataBinder).Assembly || pType.Assembly == typeof(LanteLio.Client).Assembly
                || pType == typeof(System.Drawing.Color) || pType == typeof(System.Drawing.Bitmap))
                return true;
            if (pType.Assembly != typeof(object).Assembly)
                return false;
            return pType.IsPrimitive || pType.IsEnum || pType == typeof(object) || pType == typeof(string) || pType == typeof(decimal)
                || pType == typeof(DateTime) || pType == typeof(TimeSpan) || pType == typeof(Guid)
                || (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(Nullable<>))
                || (pType.Namespace != null && pType.Namespace.StartsWith("System.Collections"));
        }
    }
}
