/*
 * Keeps ConfigSetting objects in a CollectionBase, with typed add, insert, replace and removal by
 * position, and lookup by object key. Key lookup scans the list in order and compares each entry's
 * m_key text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.OleDb;

namespace Valraria.Data
{
    public class ConfigSettingList : CollectionBase, IDisposable
    {
        public ConfigSettingList()
        {
            return;
        }

        void Terminate()
        {
            return;
        }

        public Int32 Add( ConfigSetting pConfigSetting )
        {
            return List.Add( pConfigSetting );
        }

        /// <summary>
        /// An empty list gives lastIndex -1, so every index is rejected. A bad index throws
        /// OverflowException with a resource message before RemoveAt is reached.
        /// </summary>
        public void Remove(Int32 iIndex)
        {
            Int32 lastIndex = ( Count - 1);
            if( iIndex > lastIndex || iIndex < 0)
            {
                throw new OverflowException( StringResourceManager.GetString("MxM22930_Index_Out_Of_Bounds"));
            }
            List.RemoveAt( iIndex);
        }

        public void Insert(Int32 index, ConfigSetting value)
        {
            List.Insert(index, value);
            return;
        }

        public void SetItem(int index, ConfigSetting value)
        {
            List[index] = (Object)value;
            return;
        }

        /// <summary>
        /// The first entry whose key text matches exactly wins, so with duplicate keys the earliest
        /// one is returned. String.CompareTo uses the current culture. A missing key throws
        /// MxFindObjectException rather than returning null.
        /// </summary>
        public ConfigSetting GetItem(String sKey)
        {
            for( Int32 count = 0; count < List.Count; count++)
            {
                ConfigSetting selectedObject = ( List[ count] as ConfigSetting);
                String tmpKey = selectedObject.m_key.ToString();
                if( 0 == tmpKey.CompareTo( sKey) )
                {
                    return selectedObject;
                }
            }
            throw new MxFindObjectException( sKey);
        }

        /// <summary>
        /// Does the same scan as GetItem.
        /// </summary>
        public ConfigSetting this[String sKey]
        {
            get
            {
                for( Int32 count = 0; count < List.Count; count++)
                {
                    ConfigSetting selectedObject = ( List[ count] as ConfigSetting);
                    String tmpKey = selectedObject.m_key.ToString();
                    if( 0 == tmpKey.CompareTo( sKey) )
                    {
                        return selectedObject;
                    }
                }
                throw new MxFindObjectException( sKey);
            }
        }
        public ConfigSetting this[Int32 index]
        {
            get
            {
                return List[index] as ConfigSetting;
            }
            set
            {
                List[index] = (Object)value;
            }
        }

        protected virtual void Dispose( Boolean disposing)
        {
            if( disposing)
            {
                this.Terminate();
            }
        }

        /// <summary>
        /// Terminate does nothing, so disposing only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
