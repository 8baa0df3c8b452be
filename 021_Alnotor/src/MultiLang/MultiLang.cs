namespace MultiLang
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Resources;
    using System.Reflection;
    using System.Threading;
    
    
    /// <summary>
    /// Accesses strings defined in assembly resources
    /// </summary>
    internal static class TR
    {
    	/// <summary>
    	/// Resources are looked up under this namespace prefix plus "MultiLang", so it must match
    	/// the assembly's root namespace.
    	/// </summary>
    	private static string RootNamespace = "Alnotor.ZalvaVik.Synchronizer";
    	/// Supported cultures as defined in source resource files
    	public static string[] SupportedCultures = { "en", "ru" };
    	
    	private static readonly ResourceManager _resMgr;
    
    	/// <summary>
    	/// static class constructor
    	/// does not need to be explicitly called
    	/// initializes ResourceManager
    	/// </summary>
    	static TR()
    	// the root resource is called "MultiLang" and is precompiled into the assembly
    	// culture-specific resources have the name of culture appended to resource name
        {
        	// An empty prefix gives the base name "MultiLang"; otherwise it is
        	// "Alnotor.ZalvaVik.Synchronizer.MultiLang".
        	if (RootNamespace.Length == 0) // no root namespace was specified
        		_resMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        	else
        		_resMgr = new ResourceManager(RootNamespace+"."+"MultiLang", Assembly.GetExecutingAssembly());
        }
    	
    	/// <summary>
    	/// Specifies culture to be used for localization resource access
    	/// if culture is neither specified or culture-specific resource file cannot be found
    	/// e.g. .resx.ru.resx
    	/// then the root resource is used 
    	/// </summary>
    	/// <param name="ci">current culture</param>
    	public static void UseCulture(CultureInfo ci)
    	{
    		// Only the calling thread changes. GetString without a culture argument reads this
    		// thread's UI culture, so other threads keep their old language.
    		Thread.CurrentThread.CurrentUICulture = ci;
    	}
    	

    	/// <summary>
    	/// Translates string identified by its ID from current resource
    	/// </summary>
    	/// <param name="StringID">resource ID</param>
    	/// <returns>translated string</returns>
    	public static string Translate(object StringID)
        {
            // Resource keys carry a leading underscore, so ID "Save" is looked up as "_Save". A
            // missing key returns null, and a null ID throws.
            return _resMgr.GetString("_"+StringID.ToString());
        }
    	
    	/// <summary>
    	/// Translates string identified by its ID from current resource
    	/// </summary>
    	/// <param name="StringID">resource ID</param>
    	/// <param name="Text">default text</param>
    	/// <returns>translated string</returns>
    	public static string Translate(object StringID, string Text)
        {
        	// Any failure, such as a null ID, falls back to Text. A missing or empty translation
        	// also falls back.
        	try
        	{
	            string s = Translate(StringID);
	            if (String.IsNullOrEmpty(s))
	            	return Text;
	            else
	            	return s;
        	}
        	catch {return Text;}
        }
    }
    
    /// <summary>
    /// Extends DescriptionAttribute to make its constructor accept a resource lookup ID
    /// can be applied to classes, fields, and so forth
    /// this class does not need to be explicitly instantiated
    /// </summary>
    internal class ml_DescriptionAttribute:DescriptionAttribute
    {
    	/// <summary>
    	/// The text is translated once, when the attribute instance is built, using the UI culture
    	/// of that moment.
    	/// </summary>
    	public ml_DescriptionAttribute(string StringID, string Text): base(TR.Translate(StringID, Text))
    	{
    	}
    }
}
