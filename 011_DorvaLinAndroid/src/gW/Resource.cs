/*
 * Product resource ids, inherited from the generated resource constants.
 */
using _Microsoft.Android.Resource.Designer;

namespace DorvaLin.Android.gW;

public class Resource : ResourceConstant
{
}
