using System.Reflection;
using MiveRix.SmartDevice;

// The About box reads the name, version and copyright from these attributes.
[assembly: AssemblyTitle(AppInfo.PRODUCT_NAME)]
[assembly: AssemblyProduct(AppInfo.PRODUCT_NAME)]
[assembly: AssemblyVersion(AppInfo.PRODUCT_VERSION)]
[assembly: AssemblyCopyright(AppInfo.COPYRIGHT)]
[assembly: AssemblyTrademark(AppInfo.TRADEMARK)]
[assembly: AssemblyCompany(AppInfo.COMPANY)]
