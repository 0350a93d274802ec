/*
 * Contract for a holder that builds a typed dictionary from loaded XML or JSON text and exposes
 * its entries.
 */
using System;
using System.Collections.Generic;

public interface IDictionaryHolder
{
    string fileName { get; }
    string fileNameInZip { get; }
    string fileNameInResources { get; }
    bool InitDictionaryXML( string loadedXml );
    bool InitDictionaryJSON( string loadedJson );
    Type dictType { get; }
    List<object> GetBaseClassObjectList();
}
