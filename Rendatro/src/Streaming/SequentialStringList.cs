/*
 * A list of strings read in order through a cursor: GetNext returns the item at Position and
 * advances, HasNext reports whether items remain, and setting Position rewinds or skips.
 */
using System.Collections.Generic;

namespace Rendatro.Streaming
{
    public class SequentialStringList : List<string>
    {
        int _Position = 0;

        public SequentialStringList() { }
        public SequentialStringList(IEnumerable<string> strings) : base(strings) { }

        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        public string GetNext()
        {
            return this[_Position++];
        }

        public bool HasNext
        {
            get
            {
                return Count > 0 && Count > _Position;
            }
        }
    }
}
