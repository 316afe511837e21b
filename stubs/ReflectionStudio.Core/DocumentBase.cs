// Stand-in for ReflectionStudio.Core (outside library, not served by any registry): the document base that AB45 derives from.
using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
            // the document keeps its parameters with it
            Tag = dicParamater;
        }
    }
}
