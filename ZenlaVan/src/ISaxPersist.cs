/*
 * Defines the handler base class that MSaxReader calls for each start and end tag. It also defines
 * a helper subclass that can be swapped in for one element's subtree, and a generic helper that
 * holds the object being filled.
 */
using System;

namespace ZenlaVan
{
    /// <summary>
    /// An object that a SAX persist helper reads into.
    /// </summary>
    public interface ISaxReference
    {
    }


    public class ISaxPersist{	    
	    public virtual bool HandleTag(string i_tag, MSaxReader i_reader){ return false;	}
        public virtual void HandleEndTag(string i_endTag){}	   	    
    };
    
    public class ISaxPersistHelper : ISaxPersist
    {
        public virtual ISaxReference GetObjectReference() { return null; }
    };
    
    public class MSaxPersistHelper<Type> : ISaxPersistHelper
    {
        protected Type mp_object;
        public MSaxPersistHelper(Type i_object){mp_object=i_object;}
        public Type GetObject(){return mp_object;}
        /// <summary>
        /// The cast throws InvalidCastException when the held object does not implement
        /// ISaxReference, and a null held reference comes back as null.
        /// </summary>
        public override ISaxReference GetObjectReference() { return (ISaxReference)mp_object; }
    }   
}
