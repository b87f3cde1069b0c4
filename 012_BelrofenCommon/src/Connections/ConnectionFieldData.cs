/*
 * Turns the public properties of a connection model type into name, description and type records,
 * skipping any property marked with IgnoreFieldAttribute. The field name and the type name both
 * get their first letter lower-cased. A CredentialsRef or Nullable wrapper is reported as its
 * single type argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrofen.Model;

namespace Belrofen.Common.Connections
{
    /// <summary>
    /// Information about an individual Connection Field
    /// </summary>
    public class ConnectionFieldData
    {
        /// <summary>
        /// Name of field
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Extract the field information from the Connection model
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IEnumerable<ConnectionFieldData> Extract(Type type)
        {
            // Results are yielded lazily, so the reflection runs as the caller enumerates, and
            // each public property yields at most one record.
            foreach (var property in type.GetProperties())
            {
                var ignoreAttribute = System.Attribute.GetCustomAttribute(property, typeof(IgnoreFieldAttribute));
                if (ignoreAttribute != null)
                    continue;

                var descriptionAttribute = System.Attribute.GetCustomAttribute(property, typeof(FieldDescriptionAttribute)) as FieldDescriptionAttribute;
                // Only the first character changes: "ApiKey" becomes "apiKey" and "X" becomes "x".
                var lowerCasedName = $"{char.ToLowerInvariant(property.Name[0])}{property.Name[1..]}";

                string typeName = property.PropertyType.Name;
                if (property.PropertyType.IsGenericType)
                {
                    // For CredentialsRef<UserCredentials> the reported type is the argument's
                    // name, "UserCredentials", before lower-casing. Other generic types keep their
                    // own Name, such as "List`1".
                    if (typeof(CredentialsRef<>).IsAssignableFrom(property.PropertyType.GetGenericTypeDefinition()) && property.PropertyType.GenericTypeArguments.Length == 1)
                    {
                        typeName = property.PropertyType.GenericTypeArguments[0].Name;
                    }
                    else if (typeof(Nullable<>).IsAssignableFrom(property.PropertyType.GetGenericTypeDefinition()))
                    {
                        // An int? property reports "Int32" here, which lower-cases to "int32".
                        typeName = Nullable.GetUnderlyingType(property.PropertyType).Name;
                    }
                }

                // The guard keeps typeName[0] from throwing on an empty string.
                if (!string.IsNullOrEmpty(typeName))
                {
                    typeName = $"{char.ToLowerInvariant(typeName[0])}{typeName[1..]}";
                }

                yield return new ConnectionFieldData
                {
                    Name = lowerCasedName,
                    Description = descriptionAttribute?.Description,
                    Type = typeName
                };
            }
        }
    }
}
