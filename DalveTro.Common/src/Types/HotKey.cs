/*
 * A key and modifier pair that uses tuple equality on both parts, plus an Id taken from a new
 * Guid's hash, so two equal hotkeys still get different Ids.
 */
using System;
using System.Windows.Input;

namespace DalveTro.Common.Types
{
    public class HotKey : Tuple<Key, ModifierKeys>
    {
        private readonly int _id = Guid.NewGuid().GetHashCode();
        public int Id { get { return _id; } }
        public Key Key { get { return Item1; } }
        public ModifierKeys Modifier { get { return Item2; } }

        public HotKey(Key key, ModifierKeys modifiers)
            : base(key, modifiers)
        {
        }
    }
}
