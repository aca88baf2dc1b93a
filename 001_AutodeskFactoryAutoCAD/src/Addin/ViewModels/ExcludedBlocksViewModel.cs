using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>The names of the blocks batch publishing leaves out, kept as one list delimited by semicolons; ListChanged is told of each change.</summary>
    public class ExcludedBlocksViewModel
    {
        private const char Delimiter = ';';

        public ExcludedBlocksViewModel(string delimitedList)
        {
            BlockList = new ObservableCollection<string>();
            DelimitedList = delimitedList;
            BlockList.CollectionChanged += (sender, e) => ListChanged?.Invoke();
        }

        public ObservableCollection<string> BlockList { get; private set; }

        /// <summary>The names as one list (empty names and spaces around them dropped when it is set).</summary>
        public string DelimitedList
        {
            get { return string.Join(Delimiter.ToString(), BlockList); }
            set
            {
                BlockList.Clear();
                foreach (string name in (value ?? string.Empty).Split(Delimiter).Select(n => n.Trim()).Where(n => n.Length > 0))
                    BlockList.Add(name);
            }
        }

        /// <summary>Told when the names change.</summary>
        public Action ListChanged { get; set; }
    }
}
