/*
 * Base window type whose every virtual member is a do-nothing default: getters return null, zero
 * or false, setters discard the value, and the control and message methods report failure.
 * Subclasses override only what they support, so callers must expect null positions and sizes and
 * false results.
 */
using XSharp;

namespace Classmate
{
    public abstract class cBaseWindow
    {
        /// <summary>
        /// The only real state here; this class itself never reads it.
        /// </summary>
        public int AlignMode;

        public virtual cPoint StartOrigin
        {
            get { return null; }
        }

        public virtual cDimension StartSize
        {
            get { return null; }
        }

        public virtual cPoint Origin
        {
            get { return null; }
            set { }
        }

        public virtual cDimension Size
        {
            get { return null; }
            set { }
        }

        public virtual uint PopupID
        {
            get { return 0u; }
            set { }
        }

        public virtual uint TopicID
        {
            get { return 0u; }
            set { }
        }

        public virtual bool Editable
        {
            get { return false; }
            set { }
        }

        public virtual __Symbol HyperLabel
        {
            get { return default(__Symbol); }
            set { }
        }

        public virtual bool AddControl(cBaseWindow oControl)
        {
            return false;
        }

        public virtual bool EditControl(cBaseWindow oControl)
        {
            return false;
        }

        public virtual bool DeleteControl(cBaseWindow oControl)
        {
            return false;
        }

        /// <summary>
        /// Returns false without touching oOrigin or oSize, so the caller's references keep
        /// whatever they held.
        /// </summary>
        public virtual bool GetControl(cBaseWindow oControl, ref cPoint oOrigin, ref cDimension oSize)
        {
            return false;
        }

        public virtual unsafe void* Handle(uint nHandle)
        {
            return null;
        }

        public virtual bool Repaint()
        {
            return false;
        }

        /// <summary>
        /// Returns 0 for any message; nothing is sent until a subclass overrides it.
        /// </summary>
        public virtual int SendMessage(uint nMsg, int wParam, int lParam)
        {
            return 0;
        }

        public virtual bool UpdateWindow()
        {
            return false;
        }
    }
}
