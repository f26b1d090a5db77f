/*
 * Reads and writes the public instance properties of arbitrary objects by reflection, through one
 * shared instance obtained from Instance. Whole-object copies and dictionary snapshots both use
 * GetPropertyInfos. Single-property writes from dictionaries, XML attributes and path strings all
 * end in the name-based SetInstance, which falls back to Convert.ChangeType when the value's type
 * does not match. The path variants split a backslash-separated name one segment at a time with
 * GetSlipStringArray and recurse into the nested object, creating missing intermediate objects
 * only when setting. Missing objects, names or properties give null or false rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace SyreTia.Reflex
{
    /// <summary>
    /// 实体对象解析类
    /// </summary>
    public class InstanceAnalyze
    {
        /// <summary>
        /// 实体对象解析类 单实例
        /// </summary>
        private static InstanceAnalyze _Instance;

        private InstanceAnalyze()
        {
        }

        /// <summary>
        /// 实体对象解析类 单实例
        /// </summary>
        public static InstanceAnalyze Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // If two threads race here, CompareExchange stores only the first instance and
                    // drops the one built by the other thread, so both callers return the same
                    // stored object.
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new InstanceAnalyze(), null);
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 获得属性
        /// </summary>
        private PropertyInfo[] GetPropertyInfos(Type type)
        {
            // Only public instance properties are returned, so static and non-public properties
            // are never read or copied by the methods that use this list.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// 判断属性字段是否包含特性
        /// </summary>
        private bool PropertyIsContainAttr(PropertyInfo targetPP, Type attrType)
        {
            // A null attribute type means no filter and counts as a match; with inherit set to
            // true, attributes declared on overridden base properties are checked too.
            if (attrType == null) return true;
            if (targetPP.GetCustomAttributes(attrType, true).SingleOrDefault() != null)
                return true;

            return false;
        }

        /// <summary>
        /// 获得对象的属性和值的键值对
        /// </summary>
        public Dictionary<string, object> GetPropertiesDic(object obj)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            var propertyInfos = GetPropertyInfos(obj.GetType());
            if (propertyInfos == null)
            {
                return null;
            }

            foreach (var pp in propertyInfos)
            {
                // Every getter is invoked, so an exception from any getter leaves this method.
                // Keys are property names, e.g. an object with Id = 5 and Name = "a" gives {Id: 5,
                // Name: "a"}.
                object ppValue = pp.GetValue(obj, null);
                dic.Add(pp.Name, ppValue);
            }

            return dic;
        }

        /// <summary>
        /// 设置实体对象的值  将对应的属性赋值
        /// </summary>
        /// <param name="srcInstance">源数据对象</param>
        /// <param name="destInstance">目标数据对象</param>       
        public void SetInstance(object srcInstance, object destInstance)
        {
            var srcPropertyInfos = GetPropertyInfos(srcInstance.GetType());
            Type destType = destInstance.GetType();

            if (srcPropertyInfos == null)
            {
                return;
            }

            // Properties are matched by name only, so the destination property with that name may
            // be of a different declared type.
            foreach (var sourcePP in srcPropertyInfos)
            {
                //获得目标对象字段
                PropertyInfo destPP = destType.GetProperty(sourcePP.Name);
                //获得原始对象字段的值
                object sourcePPValue = sourcePP.GetValue(srcInstance, null);
                // A value is copied only when it is non-null, the destination property exists and
                // is writable, and the value already fits the destination type. No conversion is
                // tried here, unlike the name-based overload, so a string "5" is not copied into
                // an int property. A null source value leaves the destination's value unchanged.
                if (destPP != null && sourcePPValue != null && destPP.CanWrite && destPP.PropertyType.IsInstanceOfType(sourcePPValue))
                {
                    destPP.SetValue(destInstance, sourcePPValue, null);
                }
            }
        }

        /// <summary>
        ///  动态设置实体对象的值  将对应的属性赋值
        /// </summary>
        /// <param name="srcDic">源数据对象,字典键值对</param>
        /// <param name="destObj">目标数据对象</param> 
        public bool SetInstanceByDic(IDictionary<string, Object> srcDic, object destObj)
        {
            if (destObj == null)
            {
                return false;
            }
            if (srcDic == null || srcDic.Count == 0)
            {
                return false;
            }

            var propertyInfos = destObj.GetType();

            // Each pair goes to the name-based SetInstance and its result is ignored, so true only
            // means the inputs were non-empty, not that any property was set.
            foreach (var item in srcDic)
            {
                SetInstance(destObj, item.Key, item.Value);
            }
            return true;
        }//end SetInstanceByDic

        /// <summary>
        /// 获得 给定对象指定的属性的值
        /// </summary>
        /// <param name="destObj">被取值的对象</param>
        /// <param name="propertyName">属性名称</param>
        public object GetPropertyValue(object destObj, string propertyName)
        {
            if (destObj == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            var destType = destObj.GetType();
            PropertyInfo pp = destType.GetProperty(propertyName);
            if (pp == null)
            {
                //destObj 没有 对应的属性
                return null;
            }
            // Exceptions from the getter are swallowed, so a null result cannot tell a missing
            // property, a null value and a failing getter apart.
            try
            {
                return pp.GetValue(destObj, null);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 设置给定对象指定的属性的值
        /// </summary>
        /// <param name="destObj">给谁赋值</param>
        /// <param name="propertyName">属性名称</param>
        /// <param name="setValue">要设置的值</param>
        public bool SetInstance(object destObj, string propertyName, object setValue)
        {
            if (destObj == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                return false;
            }
            // Null values are rejected before any lookup, so this method can never set a property
            // to null.
            if (setValue == null)
            {
                return false;
            }

            var destType = destObj.GetType();
            PropertyInfo propertyInfo = destType.GetProperty(propertyName);
            if (propertyInfo == null)
            {
                //destObj 没有 对应的属性
                return false;
            }
            try
            {
                // A value whose runtime type already fits is assigned as is. Otherwise
                // Convert.ChangeType converts it, e.g. the string "42" for an int property becomes
                // 42, while "abc" throws and the method returns false.
                if (propertyInfo.PropertyType.IsInstanceOfType(setValue) == true)
                {
                    propertyInfo.SetValue(destObj, setValue, null);
                }
                else//类型转换
                {
                    object convertValue = Convert.ChangeType(setValue, propertyInfo.PropertyType);
                    propertyInfo.SetValue(destObj, convertValue, null);
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            //设置值
            return true;
        }

        /// <summary>
        ///  按指定分割符号拆分字符串
        /// </summary>
        private void GetSlipStringArray(string strSrc, char charSlip, ref string curPropertyName, ref string surplusPropertyName)
        {
            // Empty input leaves both ref values untouched, so callers keep their initial empty
            // strings.
            if (string.IsNullOrEmpty(strSrc) == true)
            {
                return;
            }
            // Only the first separator splits, so "Manager\Dept\Id" yields "Manager" and
            // "Dept\Id", and the remainder is split again on the next recursive call.
            int chIndex = strSrc.IndexOf(charSlip);
            if (chIndex == -1)
            {
                // Without a separator the whole string becomes the current name, and
                // surplusPropertyName keeps the caller's value, which both callers set to an empty
                // string.
                curPropertyName = strSrc;
                return;
            }

            try
            {
                curPropertyName = strSrc.Substring(0, chIndex);
                // A trailing separator, as in "Manager\", leaves an empty remainder, so callers
                // then treat "Manager" as the final property.
                surplusPropertyName = strSrc.Substring(chIndex + 1, strSrc.Length - chIndex - 1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获得 给定对象指定的属性的值(递归获取)
        /// </summary>
        /// <param name="destObj">被取值的对象</param>
        /// <param name="propertyName">属性名称:支持 Manager\ManId 或 ManId 或 Manager\ManId 等类型，目前只支持字符串用\ 分割</param>
        public object GetPropertyValueRecursion(object destObj, string propertyName)
        {
            //拆分字符 Manager\ManId
            string surplusPropertyName = "";
            string curPropertyName = "";
            GetSlipStringArray(propertyName, '\\', ref curPropertyName, ref surplusPropertyName);
            //递归查询
            if (string.IsNullOrEmpty(surplusPropertyName) == true)//已经是查询字段了
            {
                return GetPropertyValue(destObj, curPropertyName);
            }

            //如果  不是查询字段
            if (destObj == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(curPropertyName))
            {
                return null;
            }


            var destType = destObj.GetType();
            object subInstance = null;
            PropertyInfo pp = destType.GetProperty(curPropertyName);
            if (pp == null)
            {
                //destObj 没有 对应的属性
                return null;
            }
            try
            {
                subInstance = pp.GetValue(destObj, null);
                // A null intermediate object ends the walk with null and creates nothing, unlike
                // the setter path.
                if (subInstance == null)//为空判断
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            //递归获取 
            return GetPropertyValueRecursion(subInstance, surplusPropertyName);
        }

        /// <summary>
        /// 设置给定对象指定的属性的值(递归设置)
        /// </summary>
        /// <param name="destObj">给谁赋值</param>
        /// <param name="propertyName">属性名称:支持 Manager\ManId 或 ManId 或 Manager\ManId 等类型，目前只支持字符串用\ 分割</param>
        /// <param name="setValue">要设置的值</param>
        public bool SetInstanceRecursion(object destObj, string propertyName, object setValue)
        {
            //拆分字符 Manager\ManId
            string surplusPropertyName = "";
            string curPropertyName = "";
            GetSlipStringArray(propertyName, '\\', ref curPropertyName, ref surplusPropertyName);
            //递归查询
            if (string.IsNullOrEmpty(surplusPropertyName) == true)//已经是查询字段了
            {
                return SetInstance(destObj, curPropertyName, setValue);
            }

            //如果  不是查询字段
            if (destObj == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(curPropertyName))
            {
                return false;
            }
            // The null check is repeated here so that no intermediate objects are created for a
            // value the final SetInstance would reject anyway.
            if (setValue == null)//不允许
            {
                return false;
            }


            var destType = destObj.GetType();
            object subInstance = null;
            PropertyInfo pp = destType.GetProperty(curPropertyName);
            if (pp == null)
            {
                //destObj 没有 对应的属性
                return false;
            }
            try
            {
                // A null intermediate property gets a new instance of its declared type, which
                // needs a parameterless constructor; a failure here returns false. The created
                // object stays assigned even if a later segment fails, so a failed call can still
                // leave new empty objects in the object graph.
                subInstance = pp.GetValue(destObj, null);
                if (subInstance == null)//为空判断
                {
                    //创建一个实例
                    subInstance = Activator.CreateInstance(pp.PropertyType);
                    pp.SetValue(destObj, subInstance, null);
                }
            }
            catch
            {
                return false;
            }
            //递归设置 
            return SetInstanceRecursion(subInstance, surplusPropertyName, setValue);
        }

        /// <summary>
        /// 根据 Xml 节点属性 设置实例
        /// </summary>
        public void SetXmlInstance(XElement xelement, object destObj)
        {
            // Each attribute's local name is taken as the property name, and its string value is
            // converted by SetInstance, e.g. Age="30" sets an int Age to 30. Namespace prefixes
            // are ignored, and attributes that fail are skipped without notice.
            IEnumerable<XAttribute> xas = xelement.Attributes();
            if (xas == null)
            {
                return;
            }
            foreach (var item in xas)
            {
                Instance.SetInstance(destObj, item.Name.LocalName, item.Value);
            }
        }

        /// <summary>
        /// 获得属性名
        /// </summary>
        public static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T, object>> expr)
        {
            string name = "";
            // A UnaryExpression appears when a value-type member is boxed to object, as in x =>
            // x.Age for an int Age, so the member is read from its operand. A reference-type
            // member gives a MemberExpression directly, x => x gives the parameter's type name,
            // and any other body returns an empty string.
            if (expr.Body is System.Linq.Expressions.UnaryExpression)
            {
                name = ((System.Linq.Expressions.MemberExpression)((System.Linq.Expressions.UnaryExpression)expr.Body).Operand).Member.Name;
            }
            else if (expr.Body is System.Linq.Expressions.MemberExpression)
            {
                name = ((System.Linq.Expressions.MemberExpression)expr.Body).Member.Name;
            }
            else if (expr.Body is System.Linq.Expressions.ParameterExpression)
            {
                name = ((System.Linq.Expressions.ParameterExpression)expr.Body).Type.Name;
            }
            return name;
        }
    }
}
