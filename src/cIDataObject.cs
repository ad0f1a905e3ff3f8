/*
 * COM data object whose every member refuses or ignores the request, serving as a base for
 * subclasses that override the formats they actually offer.
 */
using System.Runtime.InteropServices.ComTypes;

namespace Classmate
{
    public class cIDataObject : IDataObject
    {
        /// <summary>
        /// Generic COM failure HRESULT; unchecked lets the value above int.MaxValue wrap into a
        /// negative int.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);

        public virtual int DAdvise(ref FORMATETC pFormatet, ADVF advf, IAdviseSink advisesink, out int connection)
        {
            connection = 0;
            return E_FAIL;
        }

        public virtual void DUnadvise(int connection)
        {
        }

        public virtual int EnumDAdvise(out IEnumSTATDATA enumAdvise)
        {
            enumAdvise = null;
            return E_FAIL;
        }

        public virtual IEnumFORMATETC EnumFormatEtc(DATADIR direction)
        {
            return null;
        }

        public virtual int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut)
        {
            formatOut = default(FORMATETC);
            return E_FAIL;
        }

        /// <summary>
        /// Returns an empty medium instead of throwing, so callers must check it rather than wait
        /// for an exception.
        /// </summary>
        public virtual void GetData(ref FORMATETC format, out STGMEDIUM medium)
        {
            medium = default(STGMEDIUM);
        }

        public virtual void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium)
        {
        }

        public virtual int QueryGetData(ref FORMATETC format)
        {
            return E_FAIL;
        }

        /// <summary>
        /// Ignores both the medium and the release flag.
        /// </summary>
        public virtual void SetData(ref FORMATETC formatIn, ref
            STGMEDIUM medium, bool release)
        {
        }
    }
}
