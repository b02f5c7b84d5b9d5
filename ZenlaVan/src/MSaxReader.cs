/*
 * Walks a zipped SAX file as XML and passes each start and end tag to a stack of ISaxPersist
 * handlers. Two stacks are kept in step: the names of open tags, and the handlers, which hold the
 * root handler plus one entry per open tag. From HandleTag, a handler may swap in a helper for the
 * current tag or read the tag's content through ReadValue or GetCurrentNode. Those calls move the
 * shared reader forward themselves, so they also do the end-tag bookkeeping that the main loop
 * would otherwise do.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Ionic.Zip;
using System.IO;

namespace ZenlaVan
{
    public class MSaxReader
    {
        String m_filename_sax_file;
        XmlTextReader m_reader;
        Stack<string> m_node_stack;
        Stack<ISaxPersist> m_object_stack;

        /// <summary>
        /// Set when a handler call has already moved the reader onto the next unprocessed node, so
        /// the loop must not call Read and skip that node.
        /// </summary>
        bool m_next_node_readed;
        public MSaxReader() 
        {
            m_reader = null;
            m_filename_sax_file = null;
        }

        public void Parse(String i_saxFile, ISaxPersist i_sax)
        {
            m_filename_sax_file= i_saxFile;            
            m_node_stack=new Stack<string>();            
            m_object_stack=new Stack<ISaxPersist>();            
            // The root handler sits at the bottom with no tag name paired to it, which is why the
            // handler stack stays one entry deeper than the name stack.
            m_object_stack.Push(i_sax);
            m_next_node_readed=false;
            byte[] dummy;
            Reader.Unzip(i_saxFile, out dummy);
            MemoryStream mem=new MemoryStream(dummy);
            m_reader = new XmlTextReader(mem);
            // With no resolver, the reader does not fetch external DTDs or entities.
            m_reader.XmlResolver = null;

            bool ok = m_reader.Read();
            while (ok)
            {
                m_next_node_readed = false;

                switch (m_reader.NodeType)
                {
                    case XmlNodeType.Element:{                        
                        // Each tag starts with its parent's handler, pushed as a copy so that
                        // HandleTag can replace it for this tag alone without disturbing the
                        // parent.
                        m_object_stack.Push(m_object_stack.Peek());    
                        m_node_stack.Push(m_reader.Name);
                        m_object_stack.Peek().HandleTag(m_reader.Name, this);

                    }break;
                    case XmlNodeType.EndElement:{                                                  
                        m_object_stack.Peek().HandleEndTag(m_reader.Name);
                        // Popping this tag's handler entry restores the parent's handler for any
                        // following siblings.
                        if (m_object_stack.Count - 1 == m_node_stack.Count)
                            m_object_stack.Pop();
                        m_node_stack.Pop();
                        
                    }break;
                    case XmlNodeType.Text:{

                    }break;
                }
                if (!m_next_node_readed)
                    ok = m_reader.Read();
                else
                    ok = true;
            }
            m_reader.Close();
            mem.Close();

        }
        
        /// <summary>
        /// XmlDocument.ReadNode consumes the whole current element, including its children and end
        /// tag, and leaves the reader on the node after it. The end tag is therefore handled here,
        /// and the main loop is told not to read again. Call this only from HandleTag while the
        /// reader is on the element.
        /// </summary>
        public XmlNode GetCurrentNode() 
        {
            XmlDocument doc = new XmlDocument();
            XmlNode node=doc.ReadNode(m_reader);
            m_object_stack.Peek().HandleEndTag(node.Name);
            if (m_object_stack.Count - 1 == m_node_stack.Count)
                m_object_stack.Pop();
            m_node_stack.Pop();
            m_next_node_readed = true;            
            return node;
        }
        
        public string GetParentTag(int i_par_num)
        {
            // Stack.ToArray lists items in pop order, so index 0 is the current tag and 1 is its
            // parent; an index at or past the depth throws.
            return m_node_stack.ToArray()[i_par_num];
        }
        /// <summary>
        /// Replaces the entry pushed for the current tag, so nested tags go to the helper until
        /// this tag ends and the parent's handler returns.
        /// </summary>
        public void PushCurrentTagHandlerHelper(ISaxPersistHelper i_helper)
        {
            m_object_stack.Pop();
            m_object_stack.Push(i_helper);
        }
        private XmlNode _GetParentNode(XmlNode i_node)
        {
            return i_node.ParentNode;
        }
        /// <summary>
        /// Moves one node forward. Text returns its value and leaves the end tag to the main loop.
        /// An end tag that comes straight away, as with an empty start and end pair, gets its
        /// bookkeeping here and returns an empty string. Any other node, or the end of input,
        /// returns null.
        /// </summary>
        private string _GetCurrentString()
        {
            if (m_reader != null)
            {
                if (m_reader.Read())
                {
                    if (m_reader.NodeType == XmlNodeType.Text)
                        return m_reader.Value;
                    else if (m_reader.NodeType == XmlNodeType.EndElement)
                    {
                        m_object_stack.Peek().HandleEndTag(m_reader.Name);
                        if (m_object_stack.Count - 1 == m_node_stack.Count)
                            m_object_stack.Pop();
                        m_node_stack.Pop();
                        return "";
                    }
                }
            }
            return null;
        }


        public bool ReadValue(ref int o_value)
        {
            string val = _GetCurrentString();
            if (val == null)
                return false;
            o_value = Convert.ToInt32(val);
            return true;
        }
        public bool ReadValue(ref string o_value)
        {
            o_value = _GetCurrentString();
            if (o_value == null)
                return false;

            return true;
        }

        public bool ReadValue(ref UInt32 o_value)
        {            
            string val = _GetCurrentString();
            // An empty element returns false as well, and o_value is left unchanged.
            if (val == null || val == "")
                return false;
            o_value = Convert.ToUInt32(val);
            return true;
        }
        public bool ReadValue(ref bool o_value)
        {
            string val = _GetCurrentString();
            if (val == null)
                return false;
            o_value = Convert.ToBoolean(val);
            return true;
        }

        public bool ReadValue(out MSaxBlobReader o_binary_blob)
        {
            o_binary_blob = null;
            string val = _GetCurrentString();
            try
            {
                // Expects five space-separated fields: position, an unread field, size, another
                // unread field, and the inner file name. For "10 a 20 b x.bin" the blob is 20
                // bytes from offset 10. A null value makes Split throw, and the catch turns that,
                // and any conversion or loading failure, into false.
                string[] elem = val.Split(' ');
                if (elem.Length != 5)
                    return false;
                int position = Convert.ToInt32(elem[0]);
                int size = Convert.ToInt32(elem[2]);
                string filename = elem[4].ToString();
                MSaxBlobReader dummy = new MSaxBlobReader(m_filename_sax_file, filename, position, size);
                o_binary_blob = dummy;		
                return true;
            }catch
            {
                return false;
            }          
        }

    }
}
