#pragma warning disable 1591

namespace OblaDor.Maui {
    
    /// <summary>
    /// most-derived application Resource class.
    /// </summary>
    public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
    }
}
#pragma warning restore 1591
