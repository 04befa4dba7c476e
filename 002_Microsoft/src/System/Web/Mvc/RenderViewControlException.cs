/*
 * Exception type for failures while rendering a view control, with the usual four constructors,
 * including the serialization one that lets it cross application domains.
 */
using System;
using System.Runtime.Serialization;

namespace System.Web.Mvc
{
    [Serializable]
    public class RenderViewControlException : Exception
    {
        public RenderViewControlException() { }

        public RenderViewControlException(string message) : base(message) { }
        
        public RenderViewControlException(string message, Exception inner) : base(message, inner) { }
        
        protected RenderViewControlException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
