#pragma warning disable 1591

namespace Voip.Voip_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2408")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public sealed class XamlMetaDataProvider : global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider
    {
        private XamlTypeInfoProvider _provider;

        private XamlTypeInfoProvider Provider
        {
            get
            {
                if (_provider is null)
                {
                    _provider = new XamlTypeInfoProvider();
                }
                return _provider;
            }
        }

        [global::Windows.Foundation.Metadata.DefaultOverloadAttribute]
        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlType(global::System.Type type)
        {
            return Provider.GetXamlTypeByType(type);
        }

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlType(string fullName)
        {
            return Provider.GetXamlTypeByName(fullName);
        }

        public global::Microsoft.UI.Xaml.Markup.XmlnsDefinition[] GetXmlnsDefinitions()
        {
            return new global::Microsoft.UI.Xaml.Markup.XmlnsDefinition[0];
        }
    }
}
#pragma warning restore 1591
