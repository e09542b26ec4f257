/*
 * Read-only, ordered snapshot of views that also indexes named views for lookup by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Common.View
{
    public class CrossViewCollection : IReadOnlyCollection<ICrossView>
    {
        public static CrossViewCollection Empty { get; } =
            new CrossViewCollection(Enumerable.Empty<ICrossView>());

        private readonly ICrossView[] _views;
        private readonly IDictionary<string, ICrossView> _viewDict = 
            new Dictionary<string, ICrossView>();

        public int Count => _views.Length;

        public CrossViewCollection(IEnumerable<ICrossView> views)
        {
            // Copies the sequence, so later changes to the source don't affect this collection.
            _views = views.ToArray();
            foreach (var view in _views)
            {
                if (!string.IsNullOrEmpty(view.Name))
                {
                    // Unnamed views can only be enumerated; with duplicate names the later view
                    // wins the lookup.
                    _viewDict[view.Name] = view;
                }
            }
        }

        public bool TryGetView(string name, out ICrossView view)
        {
            // A null name throws from the dictionary rather than returning false.
            return _viewDict.TryGetValue(name, out view);
        }

        public IEnumerator<ICrossView> GetEnumerator() => _views.AsEnumerable().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
