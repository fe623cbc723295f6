/*
 * Extends FieldCode for user-defined fields. Each constructor first builds the base code, from a
 * type-id code or a given short code and optionally under a parent. It then overwrites MaxID and
 * sets the key and the type id. Constructors that take a definition record also alias its key and
 * name codes, plus its tag code when a tag is set. The two that take only a type id and a key
 * leave aliases null.
 */
using System;
using System.Linq;
using Valraria.Model.Access;

namespace Valraria.Model
{
    public class UdfFieldCode : FieldCode
    {
        protected int _typeId;
        protected string _key;
        public string Key
        {
            get { return _key; }
        }
        public int TypeId
        {
            get { return _typeId; }
        }

        /// <summary>
        /// True when the ID does not start with Constants.UDF.
        /// </summary>
        public bool isSystemUdf
        {
            get { return !ID.StartsWith(Constants.UDF); }
        }


        public UdfFieldCode(int typeId, string mxKey) :
            base(UdfDefinitionRecord.TypeId2Code(typeId))
        {
            // MaxID here is the type id formatted through Constants.UDFMI; the record-based
            // constructors use the plain type id text instead.
            _maxId = string.Format(Constants.UDFMI, typeId);
            _key = mxKey;
            _typeId = typeId;
            _alias = null;
        }


        public UdfFieldCode(UdfDefinitionRecord def) :
            base(def.TypeIdCode) 
        {
            _maxId = def.TypeId.ToString();
            _key = def.Key;
            _typeId = def.TypeId;
            // The tag code is added whenever Tag is not null. The other record constructors test
            // with IsNullOrEmpty, so an empty tag is added only here.
            _alias = def.Tag != null ? new string[] { def.KeyCode, def.NameCode, def.TagCode } : new string[] { def.KeyCode, def.NameCode };
        }

        public UdfFieldCode(string scode, UdfDefinitionRecord def) :
            base(scode)
        {
            // The given scode becomes the ID, so the type-id code is kept as an alias for lookups
            // by that code.
            _maxId = def.TypeId.ToString();
            _key = def.Key;
            _typeId = def.TypeId;
            _alias = string.IsNullOrEmpty(def.Tag) ? new string[] { def.KeyCode, def.NameCode, def.TypeIdCode } : new string[] { def.KeyCode, def.NameCode, def.TypeIdCode, def.TagCode };
        }

        public UdfFieldCode(FieldCode parent, int typeId, string mxKey) :
            base(parent, UdfDefinitionRecord.TypeId2Code(typeId))
        {
            _maxId = string.Format(Constants.UDFMI, typeId);
            _key = mxKey;
            _typeId = typeId;
            _alias = null;
        }

        public UdfFieldCode(FieldCode parent, UdfDefinitionRecord def) :
            base(parent, def.TypeIdCode)
        {
            _maxId = def.TypeId.ToString();
            _key = def.Key;
            _typeId = def.TypeId;
            _alias = string.IsNullOrEmpty(def.Tag) ? new string[] { def.KeyCode, def.NameCode } : new string[] { def.KeyCode, def.NameCode, def.TagCode };
        }

        public UdfFieldCode(FieldCode parent, string scode, UdfDefinitionRecord def) :
            base(parent, scode)
        {
            _maxId = def.TypeId.ToString();
            _key = def.Key;
            _typeId = def.TypeId;
            _alias = string.IsNullOrEmpty(def.Tag) ? new string[] { def.KeyCode, def.NameCode, def.TypeIdCode } : new string[] { def.KeyCode, def.NameCode, def.TypeIdCode, def.TagCode };
        }

        public UdfFieldCode(FieldCode parent, UdfDefinitionRecord def, string sysname) :
            base(parent, def.TypeIdCode)
        {
            // Unlike the other parent-and-record constructor, this one also aliases the type-id
            // code, and puts sysname last.
            _maxId = def.TypeId.ToString();
            _key = def.Key;
            _typeId = def.TypeId;
            _alias = string.IsNullOrEmpty(def.Tag) ?
                new string[] { def.KeyCode, def.NameCode, def.TypeIdCode, sysname } :
                new string[] { def.KeyCode, def.NameCode, def.TypeIdCode, def.TagCode, sysname };
        }

        public override string ToString()
        {
            // When an alias starts with Constants.THEN, the result is the type id, a dash, and
            // that alias with its first ten characters and last character cut off. Otherwise it is
            // the type id alone; for example, type id 7 with no such alias gives "7".
            if (_alias != null)
            {
                var s = _alias.FirstOrDefault(c => ModelHelpers.SysString.StartWith(c, Constants.THEN));
                if (s != null)
                    return $"{_typeId}-{s.Substring(10, s.Length - 11)}";
            }
            return $"{_typeId}";
        }
    }
}
