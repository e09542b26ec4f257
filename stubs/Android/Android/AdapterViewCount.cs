// Stand-in for the Android host API: AdapterView.Count (getCount), the number of items of the list's adapter
// (the smart search view of 010 reads it).
namespace Android.Widget
{
    public abstract partial class AbsListView
    {
        public virtual int Count => Adapter?.Count ?? 0;
    }
}
