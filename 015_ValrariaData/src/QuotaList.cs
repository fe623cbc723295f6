using System;
using System.Collections;
using System.Data;

namespace Valraria.Data
{
	/// <summary>
	/// Classe représentant une collection d'objets Quota.
	/// </summary>
	public class QuotaList : CollectionBase, IDisposable
	{
		/// <summary>
		/// Constructeur par défaut.
		/// </summary>
		public QuotaList()
		{
		}

		private void InternalDispose()
		{
		}

		/// <summary>
		/// Ajout de l'objet Quota pQuota dans la collection QuotaList.
		/// </summary>
		/// <param name="pQuota">Objet Quota à ajouter</param>
		public int Add( Quota pQuota )
		{
			return List.Add( pQuota );
		}

		/// <summary>
		/// Suppression de l'objet Quota d'indice iIndex de la collection QuotaList.
		/// </summary>
		/// <param name="iIndex">Indice de l'objet Quota à supprimer</param>
		public void Remove(int iIndex)
		{
			// Assurez-vous que l'index est valide.
			if(iIndex > Count - 1 || iIndex < 0)
			{
				// Any index outside 0 to Count-1 throws, so on an empty list every index fails.
				throw new System.OverflowException(StringLookup.GetString(22930));
			}
			List.RemoveAt(iIndex);
		}

		/// <summary>
		/// Insère un nouvel élément à la position spécifiée.
		/// </summary>
		/// <param name="index">Position à laquelle l'élément doit être inséré.</param>
		/// <param name="value">L'élément à insérer dans la collection.</param>
		public void Insert(int index, Quota value)
		{
			// The index may equal Count to append, and the underlying list rejects other
			// out-of-range values.
			List.Insert(index, value);
		}

		/// <summary>
		/// Replace l'objet Quota d'indice index dans la collection QuotaList.
		/// </summary>
		/// <param name="index">Indice de l'objet Quota à changer.</param>
		/// <param name="value">Nouvelle objet Quota.</param>
		public void SetItem(int index, Quota value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Retourne un objet Quota stocké dans la collection.
		/// </summary>
		/// <param name="sKey">Clé d'accès de l'objet Quota.</param>
		public Quota GetItem(string sKey)
		{
			for (int i = 0; i < List.Count; i++)
			{
				Quota q = List[i] as Quota;
				// Keys are compared as strings with the culture-sensitive CompareTo, and the first
				// match wins, so a later entry with an equal key is never returned.
				if (0 == q.m_key.ToString().CompareTo(sKey))
					return q;
			}
			// An empty list or an unmatched key throws rather than returning null.
			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Retourne un objet Quota stocké dans la collection.
		/// </summary>
		public Quota this[string sKey]
		{
			get
			{
				for (int i = 0; i < List.Count; i++)
				{
					Quota q=List[i] as Quota;
					if( 0==q.m_key.ToString().CompareTo(sKey))
						return q;
				}
				throw new MxFindObjectException(sKey);
			}
		}

		/// <summary>
		/// Retourne un objet Quota stocké dans la collection.
		/// </summary>
		public Quota this[int index]
		{
			get {return List[index] as Quota;}
			set {List[index] = value;}
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only the explicit Dispose path does work, and a call with false does nothing.
			if(disposing)
				InternalDispose();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize (this);
		}
	}
}
