/*
 * Turns an object graph into a JSON string by reflecting over its instance fields into nested
 * dictionaries and lists, then serializing the top dictionary with MiniJSON. serializeToJSON calls
 * GenerateDictionaryFromObj, which wraps the result under a class-level name when one is present.
 * GenerateDictionaryFromObjImpl recurses into object fields and object arrays. Attributes on a
 * field's matching property can rename its key or drop it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public class JSONManager
{

    /// <summary>
    /// This attribute derives from JSONParamName, so the class-level lookup for JSONParamName in
    /// GenerateDictionaryFromObj finds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JSONRootParamName : JSONParamName
    {
        public JSONRootParamName(string paramName)
            : base(paramName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class JSONParamName : Attribute
    {
        private string paramName;

        public JSONParamName(string paramName)
        {
            this.paramName = paramName;
        }

        public string GetParamName()
        {
            return paramName;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class JSONIgnoreProperty : Attribute
    {
        public JSONIgnoreProperty()
        {
        }
    }
    public string serializeToJSON<T>(T obj)
    {
        Dictionary<string, object> dict = GenerateDictionaryFromObj(obj);
        return MiniJSON.Json.Serialize(dict);
    }

    private Dictionary<string, object> GenerateDictionaryFromObj(object obj)
    {
        // For example, a class marked [JSONRootParamName("user")] with Id = 5 yields
        // {"user":{"Id":5}}; without the attribute it yields {"Id":5}.
        JSONParamName attr = Attribute.GetCustomAttribute(obj.GetType(), typeof(JSONParamName)) as JSONParamName;
        if (attr == null)
        {
            Dictionary<string, object> paramDict = new Dictionary<string, object>();
            GenerateDictionaryFromObjImpl(obj, paramDict);
            return paramDict;
        }
        else
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            Dictionary<string, object> retDict = new Dictionary<string, object>();
            GenerateDictionaryFromObjImpl(obj, retDict);

            dict[attr.GetParamName()] = retDict;
            return dict;
        }
    }

    private void GenerateDictionaryFromObjImpl(object obj, Dictionary<string, object> paramDict)
    {
        // Non-public fields are included so that auto-property backing fields are found. Private
        // fields declared in base classes are not returned by GetFields.
        FieldInfo[] FieldsInfo = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
        for (int i = 0; i < FieldsInfo.Length; i++)
        {
            PropertyInfo FieldPropertyInfo;
            // Fields whose value is null are left out entirely rather than written as null.
            if (FieldsInfo[i].GetValue(obj) != null)
            {
                string name = FieldsInfo[i].Name, propertyName = string.Empty;
                //i campi privati compilati in c# hanno nomi del tipo <nomecampo>__BackingField
                //trovo il nome della property
                if (name.StartsWith("<"))
                {
                    // For example, "<Name>k__BackingField" has '>' at index 5, so Substring(1, 4)
                    // gives "Name".
                    propertyName = name.Substring(1, FieldsInfo[i].Name.IndexOf(">") - 1);
                }
                else
                {
                    propertyName = name;
                }
                Type TypeOfField = FieldsInfo[i].GetValue(obj).GetType();

                // GetProperty without binding flags finds only public properties, so a plain field
                // or a non-public property keeps its own name and has no attributes applied.
                FieldPropertyInfo = obj.GetType().GetProperty(propertyName);
                Attribute[] attrs = FieldPropertyInfo != null ? Attribute.GetCustomAttributes(FieldPropertyInfo) : new Attribute[0];
                bool ignore = false;
                // JSONIgnoreProperty wins regardless of attribute order; if several JSONParamName
                // attributes are present, the last one read sets the key.
                foreach (Attribute attr in attrs)
                {
                    if (attr is JSONIgnoreProperty)
                    {
                        ignore = true;
                    }
                    else if (attr is JSONParamName)
                    {
                        propertyName = ((JSONParamName)attr).GetParamName();
                    }
                }

                if (!ignore)
                {
                    // Primitives, decimal and string are stored as they are; any other non-array
                    // type is recursed into a nested dictionary.
                    if (TypeOfField.IsPrimitive || TypeOfField == typeof(decimal) || TypeOfField == typeof(string))
                    {
                        // Dictionary.Add throws if two members map to the same key, for example
                        // when a JSONParamName equals another member's name.
                        paramDict.Add(propertyName, FieldsInfo[i].GetValue(obj));
                    }
                    else if (TypeOfField.IsArray)
                    {
                        // The element type comes from the runtime array type, not from the
                        // declared field type.
                        Type elementType = FieldsInfo[i].GetValue(obj).GetType().GetElementType();
                        if (elementType.IsPrimitive || elementType == typeof(decimal) || elementType == typeof(string))
                        {
                            paramDict.Add(propertyName, FieldsInfo[i].GetValue(obj));
                        }
                        else
                        {
                            Array arr = ((Array)FieldsInfo[i].GetValue(obj));
                            List<object> objArr = new List<object>();
                            foreach (object element in arr)
                            {
                                Dictionary<string, object> retDict = new Dictionary<string, object>();
                                // Each element of an object array becomes its own dictionary, so
                                // the field serializes as a JSON array of objects.
                                GenerateDictionaryFromObjImpl(element, retDict);
                                objArr.Add(retDict);
                            }
                            paramDict.Add(propertyName, objArr);

                        }
                    }
                    else
                    {
                        Dictionary<string, object> retDict = new Dictionary<string, object>();
                        GenerateDictionaryFromObjImpl(FieldsInfo[i].GetValue(obj), retDict);
                        paramDict.Add(propertyName, retDict);
                    }
                }
            }
        }
    }
}
