/*
 * Reflection- and JSON-based helpers for entity-like objects. JSON serialization drives deep
 * comparison and cloning, and type-name tests decide which properties count as scalar. Those
 * scalar properties are then copied, synced or compared between two instances of the same static
 * type, with key and audit columns skipped where IgnorePropertyPattern applies. Two recursive
 * graph walks convert Utc-suffixed dates or fill audit user names; they share a per-object
 * numbering kept in a weak table, and a visited set passed down the recursion makes each object be
 * handled once per walk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Newtonsoft.Json;

namespace Cherry.Extension
{
    public static class ObjectExt
    {
        /// <summary>
        /// Exact, anchored property names that UpdateValuePropertiesTo and IsEntitySameValue never
        /// touch: keys and audit columns.
        /// </summary>
        private const string IgnorePropertyPattern = "^((Id)|(CompanyGroupId)|(CompanyMasterCode)|(UpdatedUser)|(UpdatedUtc)|(CreatedUser)|(CreatedUtc)|(Timestamp)|(IsDeleted))$";
        /// <summary>
        /// Gives each object seen by HashKey a number without keeping the object alive; an entry
        /// goes away when its object is collected.
        /// </summary>
        private static readonly ConditionalWeakTable<object, string> ObjectNumbers = new();
        /// <summary>
        /// The last number handed out; it is advanced with Interlocked so concurrent walks never
        /// hand out the same number twice.
        /// </summary>
        private static long _lastObjectNumber;
        /// <summary>
        /// Pairs each audit id property with the property that receives the matching user name;
        /// FillUserNames reads both sides.
        /// </summary>
        public static readonly Dictionary<string, string> AuditProperties = new()
        {
            { "CreatedId", "CreatorName" },
            {"UpdatedId", "UpdaterName"}
        };
        /// <summary>
        /// Always false for a non-nullable value type, and true for a Nullable with no value.
        /// </summary>
        public static bool IsNull<T>(this T obj)
        {
            return obj == null;
        }

        public static bool IsNotNull<T>(this T obj)
        {
            return obj != null;
        }

        public static string SerializeJsonString<T>(this T source, bool indented = false)
        {

            var serializerOptions = new JsonSerializerSettings()
            {
                /* these settings are for EF entities which have navigation property links to related entities
                 * we will ignore circulated links as null, will not throw exception
                 */
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
            var indentedFormat = indented ? Formatting.Indented : Formatting.None;

            /* the object reference loop is caused by database entity relation
                * we have to ignore some property related to db entity
                */

            return JsonConvert.SerializeObject(source, indentedFormat, serializerOptions);
        }

        public static bool HasSameValueObject<T>(this T source, T compare1)
        {
            // Equal when both serialize to identical JSON text; because nulls are omitted and
            // reference loops are cut, differences hidden in those places go unseen.
            var json1 = source.SerializeJsonString();
            var json2 = compare1.SerializeJsonString();
            return json1 == json2;
        }

        public static T Clone<T>(this T source)
        {
            // Deep copy through a JSON round trip: only members the serializer writes and the
            // deserializer can set survive, and a member dropped as a reference loop comes back at
            // its default.
            var json = source.SerializeJsonString();
            return JsonConvert.DeserializeObject<T>(json);

        }

        public static bool IsString(this Type type)
        {
            // Compares the full type name text, so only string itself matches, not string arrays
            // or generic types of string.
            return type.ToString().IsPattern("^System\\.String$");
        }

        /// <summary>
        /// Decides which properties count as scalar for the copy, sync and compare helpers below,
        /// by testing the type's name text; arrays and generic collections of these never count.
        /// </summary>
        public static bool IsValueType(this Type type)
        {
            // System.Int32, System.Int64, System.Boolean and System.Nullable`1[System.DateTime]
            // match; System.Int32[] fails on the bracket, and
            // System.Collections.Generic.List`1[System.String] fails right after the System.
            // prefix; Guid, Double and enum types never match.
            return type.ToString().IsPattern(@"^System\.(Nullable`1\[System\.)?(Int|String|Boolean|DateTime|Decimal)[^\[]*$");
        }

        public static bool IsDateTimeType(this Type type)
        {
            // The word boundary keeps DateTimeOffset out, while nullable DateTime still matches
            // because the pattern is unanchored.
            return type.ToString().IsPattern(@"System\.DateTime\b");
        }

        public static bool IsIntType(this Type type)
        {
            // An unanchored prefix test: Int16, Int32, Int64, their nullables and IntPtr match,
            // but UInt32 does not.
            return type.ToString().IsPattern(@"System\.Int");
        }

        public static bool IsDecimalType(this Type type)
        {
            // Nullable decimal and decimal arrays also match, because the test only looks for the
            // text.
            return type.ToString().IsPattern(@"System\.Decimal");
        }

        public static void TouchStringTypes<T>(this T entity) where T : class
        {
            // typeof(T) is the static type, so properties that exist only on a derived runtime
            // type are skipped; every public string property of T must be writable, since SetValue
            // is called on each one.
            foreach (var property in typeof(T).GetProperties())
            {
                if (property.PropertyType.IsString())
                {
                    var v = entity.TouchValue(property);
                    property.SetValue(entity, v);
                }
            }
        }

        private static object TouchValue<T>(this T source, PropertyInfo property)
        {
            // A null string passes through unchanged.
            var value = property.GetValue(source, null);
            if (value != null && property.PropertyType.ToString().Contains("String"))
            {
                // Only an exact RequiredAttribute counts; subclasses of it do not.
                var hasRequiredAttribute = property.GetCustomAttributes(true)
                    .Any(attribute => attribute.GetType() == typeof(System.ComponentModel.DataAnnotations.RequiredAttribute));

                var v = value.ToString();
                if (hasRequiredAttribute)
                {
                   
                   // Required values are trimmed, and upper-cased when the property is named Code,
                   // but never turned into null; optional values go through ConvertToUpperCaseCode
                   // or ConvertWhiteSpaceToNull instead.
                   value = property.Name == "Code" ? v?.Trim().ToUpper() : v?.Trim();

                }
                else
                {
                   // touch value for the optional property
                    value = property.Name == "Code" ? v.ConvertToUpperCaseCode() : v.ConvertWhiteSpaceToNull();
                  
                }


            }

            return value;
        }

        public static T CopyValueTypes<T>(this T source, bool touchStringTypes = true) where T : class
        {
            if (source == null)
                return null;

            Type t = typeof(T);
            // T needs a public parameterless constructor; any property not copied keeps whatever
            // that constructor set.
            var clone = Activator.CreateInstance<T>();
            
            foreach (var p in t.GetProperties())
            {

                var v = p.GetValue(source, null);

                // Only scalar, writable properties are copied; references and collections keep the
                // clone's defaults, so the copy never shares nested objects with source.
                if (p.PropertyType.IsValueType() && p.CanWrite)
                {
                    var clonedProp = t.GetProperty(p.Name);
                    clonedProp?.SetValue(clone, v);
                }
            }

            // String normalisation runs on the copy and leaves source untouched.
            if (touchStringTypes)
                clone.TouchStringTypes();

            return clone;
        }

        public static void FillEmptyValueFromSource<T>(this T target, T source) where T : class
        {
            // The exception thrown is NoNullAllowedException from System.Data, not an argument
            // exception.
            if (target == null || source == null)
                throw new NoNullAllowedException();

            Type t = typeof(T);

            foreach (var property in t.GetProperties())
            {
                if (property.PropertyType.IsValueType() && property.CanWrite)
                {
                    var sourceValue = property.GetValue(source, null);
                    // A property is filled only where target is null and source is not; boxed
                    // ints, bools and non-nullable dates are never null, so in practice only
                    // strings and nullable scalars get filled.
                    if (sourceValue is not null)
                    {
                        var targetValue = property.GetValue(target, null);
                        if (targetValue is null)
                            property.SetValue(target, sourceValue);
                    }
                    
                }

            }

        }

        public static void SetNullAllNullableValues<T>(this T source) where T : class
        {
            if (source == null)
                throw new NoNullAllowedException();

            Type t = typeof(T);

            foreach (var property in t.GetProperties())
            {
                // Nullable.GetUnderlyingType is non-null only for Nullable<T>, so int? and
                // DateTime? properties become null while strings keep their values.
                if (property.PropertyType.IsValueType() && property.CanWrite && Nullable.GetUnderlyingType(property.PropertyType) != null)
                    property.SetValue(source, null);
            }

        }

        public static T CopyValueTypesWithRelations<T>(this T source) where T : class
        {
            if (source == null)
                return null;

            Type t = typeof(T);
            var clone = Activator.CreateInstance<T>();

            // Pass one copies the scalars and, for each non-null reference property, records the
            // related object's Id and Code in this map.
            var idCodeDic = new Dictionary<string, IdCode>();
            foreach (var p in t.GetProperties())
            {

                var v = p.GetValue(source, null);

                // Unlike CopyValueTypes, there is no CanWrite filter here, and strings are not
                // normalised afterwards.
                if (p.PropertyType.IsValueType())
                {
                    var clonedProp = t.GetProperty(p.Name);
                    clonedProp?.SetValue(clone, v);
                }
                else if (v != null)
                {
                    var nested = p.PropertyType;
                    // Keyed by the related type's name, not the property name, so two set properties
                    // of the same type share one entry and the last one wins; Id must hold an int.
                    idCodeDic[nested.Name] = new IdCode() { Id = (int?)nested.GetProperty("Id")?.GetValue(v), Code = (string)nested.GetProperty("Code")?.GetValue(v) };

                }
                
            }

            // Pass two overwrites foreign-key scalars from the recorded objects; for example, a
            // Customer property holding Id 7 and Code "C7" gives CustomerId 7 and CustomerCode
            // "C7".
            foreach (var p in t.GetProperties())
            {
                if (p.PropertyType.IsValueType())
                {
                    foreach (var key in idCodeDic.Keys)
                    {
                        if (p.Name.StartsWith(key))
                        {
                            // Replace removes every occurrence of the type name, not only the
                            // leading one.
                            var propSuffix = p.Name.Replace(key, string.Empty);

                            object v = null;
                            if (propSuffix.IsCaseIgnoredSame("Id") )
                            {
                                v = idCodeDic[key].Id;
                            }
                            else if (propSuffix.IsCaseIgnoredSame("Code"))
                            {
                                v = idCodeDic[key].Code;
                            }
                           
                            // A null Id or Code leaves the value copied in pass one.
                            if (v != null)
                            {
                                var clonedProp = t.GetProperty(p.Name);
                                clonedProp?.SetValue(clone, v);
                            }

                        }

                    }


                }

            }


            return clone;
        }

        public static bool SyncAllValuePropertiesTo<T>(this T source, T target) where T : class
        {
            if (source == null || target == null)
                return false;

            Type t = typeof(T);
            bool hasUpdate = false;
            // Returns true when at least one scalar differed and was overwritten; a null source or
            // target also gives false. Unlike UpdateValuePropertiesTo, key and audit columns are
            // copied too, and boxed values are compared with object.Equals.
            foreach (var p in t.GetProperties())
            {
                if (p.PropertyType.IsValueType())
                {
                   
                   var targetProp = t.GetProperty(p.Name);
                  
                    if (targetProp != null)
                    {
                        var targetValue = targetProp.GetValue(target, null);
                        var sourceValue = p.GetValue(source, null);
                        if (!object.Equals(targetValue, sourceValue))
                        {
                            targetProp.SetValue(target, sourceValue);
                            hasUpdate = true;
                        }
                    }

                }

            }

            return hasUpdate;
        }

        public static void UpdateValuePropertiesTo<T>(this T source, T target, string[] ignoreList = null, string updateUser = null) where T : class
        {
            if (source == null || target == null)
                return;

            Type t = typeof(T);
            var hasUpdate = false;
            foreach (var p in t.GetProperties())
            {
                // ignoreList entries must match property names exactly, including case.
                if (ignoreList != null && ignoreList.Contains(p.Name))
                    continue;

                if (!p.PropertyType.IsValueType())
                    continue;

                // Key and audit columns are skipped here; the audit stamp below sets two of them
                // directly.
                if (p.Name.IsPattern(IgnorePropertyPattern))
                    continue;

                var targetProp = t.GetProperty(p.Name);
                if (targetProp != null)
                {
                    var targetValue = targetProp.GetValue(target);
                    var sourceValue = p.GetValue(source);
                    if (object.Equals(targetValue, sourceValue))
                        continue;
                    
                    targetProp.SetValue(target, sourceValue);
                }
                hasUpdate = true;
            }

            // Audit stamping needs both a change and a user name; for example, a changed Name with
            // updateUser set puts the current UTC time in UpdatedUtc and that user in UpdatedUser.
            if (!hasUpdate || string.IsNullOrEmpty(updateUser))
                return;

            var updatedUtcProp = t.GetProperty("UpdatedUtc");
            var updatedUserProp = t.GetProperty("UpdatedUser");

            // A type that lacks either audit property gets no stamp at all, not a partial one.
            if (updatedUtcProp == null || updatedUserProp == null)
                return;

            updatedUtcProp.SetValue(target, DateTime.UtcNow);
            updatedUserProp.SetValue(target, updateUser);

        }

        public static bool IsEntitySameValue<T>(this T source, T target, string[] ignoreList = null) where T : class
        {
            // Null on either side, even on both, counts as not equal.
            if (source == null || target == null)
                return false;

            Type t = typeof(T);
            
            // Stops with false at the first differing scalar; nested objects, collections, ignored
            // names and key or audit columns are not compared, so two rows with different Id
            // values can still be equal.
            foreach (var p in t.GetProperties())
            {
                if (ignoreList != null && ignoreList.Contains(p.Name))
                    continue;

                if (!p.PropertyType.IsValueType())
                    continue;

                if (p.Name.IsPattern(IgnorePropertyPattern))
                    continue;

                var targetProp = t.GetProperty(p.Name);
                if (targetProp != null)
                {
                    var targetValue = targetProp.GetValue(target);
                    var sourceValue = p.GetValue(source);
                    if (!object.Equals(targetValue, sourceValue))
                        return false;
                    
                    
                }
            }

            return true;

        }

        /// <summary>
        /// Determines whether this instance has property.
        /// </summary>
        /// <example>
        /// In this example, we get Asp.NET MVC ModelState, and see whether it has property named "List"
        /// <code>
        /// static bool IsList(ModelStateDictionary modelState)
        /// {
        ///    bool result = modelState.HasProperty("List");
        ///   return result;
        /// }
        /// </code>
        /// </example>
        public static bool HasProperty<T>(this T source, string propName)
        {
            // Looks at the runtime type, not T, and only at public properties; a null source
            // throws NullReferenceException from GetType.
            return source.GetType().GetProperty(propName) != null;
        }

        /// <summary>
        /// Gets the value of property.
        /// </summary>
        public static object GetPropertyValue<T>(this T source, string propName)
        {
            // Returns null both for a missing property and for a property that holds null.
            return source.GetType().GetProperty(propName)?.GetValue(source, null);
        }

        public static void SetPropertyValue<T>(this T source, string propertyName, object value)
        {

            // Unlike the getters, this also finds non-public and static properties; a missing
            // property is silently ignored.
            source.GetType()
                  .GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(source, value, null);
        }

        /// <summary>
        /// Converts in place every DateTime property whose name ends in Utc, on this object, on
        /// reachable objects and on list items, into timezoneId. For example, CreatedUtc at 12:00
        /// with a zone two hours ahead of UTC becomes 14:00. The name keeps its Utc suffix, and a
        /// second call shifts the value again.
        /// </summary>
        public static T ToLocalDates<T>(this T source, string timezoneId, HashSet<string> safeHashSet = null)
        {


            // Each top-level call starts a fresh set, and the recursive calls share it.
            if (safeHashSet == null)
                safeHashSet = new HashSet<string>();

            var sourceType = source.GetType();

            /* first add current object to safe list
             * to prevent next iteration (current iteration circular reference */
            safeHashSet.Add(source.HashKey());

            // loop through the public properties with both getter and setter
            foreach (var sourceProperty in sourceType.GetProperties().Where(p => p.CanRead && p.CanWrite))
            {
                /* we actually want to know the member type, for nested object,
                 * we want to recursive into it
                 */
                var sourcePropValue = sourceProperty.GetValue(source, null);
                // if the member has value
                if (sourcePropValue != null)
                {
                    /* if it's a collection, then loop through the item recursively */
                    if (sourcePropValue is System.Collections.IList propValueList)
                    {
                        foreach (var p in propValueList)
                        {
                            // Visited objects are tracked by reference, so only an object already
                            // met in this graph is skipped.
                            if (!safeHashSet.Contains(p.HashKey()))
                            {
                                // The item is changed in place, so the value the call returns is
                                // not needed.
                                p.ToLocalDates(timezoneId, safeHashSet);
                            }
                        }
                    }
                    else if (sourceProperty.PropertyType.IsDateTimeType() && sourceProperty.Name.EndsWith("Utc"))
                    {
                        // time zone conversion only needed for dateTime member ends with Utc 
                        sourceProperty.SetValue(source, ((DateTime)sourcePropValue).UtcToDestZone(timezoneId));
                    }
                    else
                    {
                        /* if it's a nested not list object to iterate */
                        if (!safeHashSet.Contains(sourcePropValue.HashKey()))
                        {
                            // A string or a date whose name lacks Utc also lands here; neither has
                            // a writable public property, so the nested call returns at once.
                            sourcePropValue.ToLocalDates(timezoneId, safeHashSet);
                        }
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// Two-mode walk keyed on the sentinel -1 in names. When names holds -1, every CreatedId
        /// and UpdatedId value found is added as a new key with a placeholder value; otherwise each
        /// CreatorName and UpdaterName is set from names using those ids. Children are handled
        /// before their parent, and list items and dictionary values are walked too.
        /// </summary>
        public static T FillUserNames<T>(this T source, Dictionary<long, string> names, HashSet<string> safeHashSet = null)
        {

            if (safeHashSet == null)
                safeHashSet = new HashSet<string>();

            var sourceType = source.GetType();

            /* first add current object to safe list
             * to prevent next iteration (current iteration circular reference */
            safeHashSet.Add(source.HashKey());

            // loop through the public properties with both getter and setter
            foreach (var sourceProperty in sourceType.GetProperties().Where(p => p.CanRead && p.CanWrite))
            {
                /* we actually want to know the member type, for nested object,
                 * we want to recursive into it
                 */
                var sourcePropValue = sourceProperty.GetValue(source, null);
                // if the member has value
                if (sourcePropValue != null)
                {
                    // Lists and dictionaries are walked item by item; a dictionary's keys are
                    // never visited.
                    switch (sourcePropValue)
                    {
                        /* if it's a collection, then loop through the item recursively */
                        case System.Collections.IList propValueList:
                        {
                            foreach (var p in propValueList)
                            {
                                if (!safeHashSet.Contains(p.HashKey()))
                                {
                                    p.FillUserNames(names, safeHashSet);
                                }
                            }

                            break;
                        }
                        case System.Collections.IDictionary propValueDictionary:
                        {
                            foreach (var pv in propValueDictionary.Values)
                            {
                                if (!safeHashSet.Contains(pv.HashKey()))
                                {
                                    pv.FillUserNames(names, safeHashSet);
                                }
                            }
                            break;
                        }
                        default:
                        {
                            /* if it's a nested not list object to iterate */
                            if (!safeHashSet.Contains(sourcePropValue.HashKey()))
                            {
                                // Any other non-null value, strings included, is walked as an
                                // object.
                                sourcePropValue.FillUserNames(names, safeHashSet);
                            }
                            break;
                        }
                    }
                }
            }

            // The mode stays fixed for a whole walk, because collecting never removes -1 and
            // filling never changes names.
            if (names.ContainsKey(-1))
            {
                foreach (var (idProperty, userName) in AuditProperties)
                {
                    // Both the id property and the name property must exist on the runtime type,
                    // or the pair is skipped.
                    if (!(source.HasProperty(idProperty) && source.HasProperty(userName)))
                        continue;

                    var v = source.GetPropertyValue(idProperty);
                    if (v == null)
                        continue;

                    // (long)v unboxes, so the id property must hold a long or a non-null long?; an
                    // int value throws InvalidCastException.
                    var id = (long)v;
                    if (!names.ContainsKey(id))
                        names.Add(id, names.Count.ToString());
                }
            }
            else
            {
                foreach (var (idProperty, userName) in AuditProperties)
                {
                    if (!(source.HasProperty(idProperty) && source.HasProperty(userName)))
                        continue;

                    var v = source.GetPropertyValue(idProperty);
                    if (v == null)
                        continue;

                    var id = (long)v;
                    if (names.ContainsKey(id))
                    {
                        // An id missing from names leaves the name property unchanged.
                        source.SetPropertyValue(userName, names[id]);
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// The key has the form TypeName-N, e.g. Order-3, where N numbers each object the first
        /// time it is seen, so two objects never share a key even with the same type and Id.
        /// </summary>
        private static string HashKey(this object source)
        {
            var typeName = source.GetType().Name;

            // GetValue runs the factory only the first time an object is seen, so later calls
            // return the same number; a value boxed anew gets a fresh number each time.
            var objectNumber = ObjectNumbers.GetValue(source, _ => Interlocked.Increment(ref _lastObjectNumber).ToString());
            return typeName + "-" + objectNumber;
        }

        public static string ToTrimString<T>(this T source)
        {
            // Null gives an empty string, but an object whose ToString returns null gives null.
            return source != null ? source.ToString()?.Trim() : String.Empty;
        }

        public static DateTime? ToDateTime<T>(this T source)
        {
            
            var s = source.ToTrimString();
            DateTime? result = null;
            // Culture-dependent parse of the trimmed text; null, empty or unparsable input gives
            // null instead of throwing.
            if (DateTime.TryParse(s, out var v))
                result = v;

            return result;

        }

        public static int? ToInt32<T>(this T source)
        {
            var s = source.ToTrimString();
            int? result = null;
            // For example, " 42 " gives 42, while "4.2", "" and a value beyond the Int32 range all
            // give null.
            if (Int32.TryParse(s, out var v))
                result = v;

            return result;
        }
        public static long? ToInt64<T>(this T source)
        {
            var s = source.ToTrimString();
            long? result = null;
            if (Int64.TryParse(s, out var v))
                result = v;

            return result;
        }

        public static T ThrowIfNull<T>(this T o, string parameterName) where T : class
        {
            if (o == null)
                throw new ArgumentNullException(parameterName);

            return o;
        }

        public static bool AreAllPropertiesNull<T>(this T o) where T : class
        {
            // Only public instance properties are read; value-type properties box to non-null, so
            // any type with an int or bool property never returns true, and a type with no such
            // properties always does.
            return o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(x => x.GetValue(o)).All(y => y == null);
        }

        /// <summary>
        /// Holds a related object's Id and Code between the two passes of
        /// CopyValueTypesWithRelations.
        /// </summary>
        public class IdCode
        {

            public int? Id { get; set; }
            public string Code { get; set; }
            
        }
    }
}
