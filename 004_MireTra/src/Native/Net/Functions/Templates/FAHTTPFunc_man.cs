/*
 * Builds manual entries for the HTTP functions named in the request. For each name it looks up a
 * title, parameter text and description in Languages under the keys name, name_params and
 * name_desc. Output is either an XHTML body with headings, paragraphs and a rule per function, or
 * XML function elements. With no names, it documents the man function itself. The constructor
 * passes 5 to the cached base, and customFunction expects args[0] to be a string array.
 */
using System;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Native;
using MireTra.Native.Net;
using MireTra.Native.Net.Functions;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Net.Functions.Templates;


namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_man : FAHTTP_Conditional_Cached_Function
    {
        public FAHTTPFunc_man() : 
            base(LANG.http_func_man, 5)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(false);
        }
        protected override XDocument customFunction( bool bHTML, ref Branding.FATaskHandler_Flavour_Interface t, params object[] args ) 
        {
            return manPage(bHTML, (string[])args[0]);
        }


        public XDocument manPage( bool bXHTMLOutput, params string[] sFuncNames )
        {
            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( bXHTMLOutput ? "body" : Languages.getTextLower(LANG.http_noun_result) );
            String sName = getFriendlyName();

            xmlRoot.Add( new XAttribute( Languages.getText( LANG.http_noun_name ), sName ) );

            // Named branch: each given key produces at most one entry, in request order.
            if ( sFuncNames != null && sFuncNames.Length > 0 )
            {
                XElement xmlFunc;
                String sFuncName;
                String sParams;
                String sDesc;

                foreach ( String foo in sFuncNames )
                {
                    // A key whose title lookup returns null is skipped, so an unknown name yields
                    // no entry instead of an error.
                    sFuncName = Languages.getText( foo );
                    sParams = Languages.getText( foo + "_params" );
                    sDesc = Languages.getText( foo + "_desc" );

                    if ( sFuncName != null )
                    {
                        if ( bXHTMLOutput )
                        {
                            // Removes the two-character sequences backslash-n and backslash-r from
                            // the stored description before it goes into a paragraph.
                            sDesc = sDesc.Replace( "\\n", "" );
                            sDesc = sDesc.Replace( "\\r", "" );

                            // Per function: an h2 with the key, an h3 with the localized title,
                            // then parameter and description headings each followed by a
                            // paragraph, then an hr.
                            xmlRoot.Add(
                                new XElement( "h2", foo ),
                                new XElement( "h3", sFuncName ),
                                new XElement( "h3", Languages.getText( LANG.http_noun_params ) ),
                                new XElement( "p", sParams ),
                                new XElement( "h3", Languages.getText( LANG.http_noun_desc ) ),
                                new XElement( "p", sDesc ),
                                new XElement( "hr" )
                            );
                        }
                        else
                        {
                            // Child element names come from localized texts, the first by joining
                            // the function and name nouns. These texts must form valid XML names
                            // or the XElement constructor throws.
                            xmlFunc = new XElement( Languages.getText( LANG.http_noun_func ), new Object[]
                                {
                                    new XElement( Languages.getText( LANG.http_noun_func ) + Languages.getText( LANG.http_noun_name ), foo ),
                                    new XElement( Languages.getText( LANG.http_noun_name ), sFuncName ),
                                    new XElement( Languages.getText( LANG.http_noun_params ), sParams ),
                                    new XElement( Languages.getText( LANG.http_noun_desc ), sDesc )
                                }
                            );
                            xmlRoot.Add(xmlFunc);
                        }
                    }
                }
            }
            else
            {
                // Here sFuncName holds the key LANG.http_func_man itself; the localized title is
                // fetched with Languages.getText(sFuncName) where it is needed.
                String sFuncName = LANG.http_func_man;
                String sParams =  Languages.getText( LANG.http_func_man + "_params" );
                String sDesc = Languages.getText( LANG.http_func_man + "_desc" );
                    
                if ( sFuncName != null )
                {
                    if ( bXHTMLOutput )
                    {
                        // In this branch the h2 carries the localized title and the h3 carries the
                        // key.
                        xmlRoot.Add(
                            new XElement( "h2", Languages.getText( sFuncName ) ),
                            new XElement( "h3", sFuncName ),
                            new XElement( "h3", Languages.getText( LANG.http_noun_params ) ),
                            new XElement( "p", sParams ),
                            new XElement( "h3", Languages.getText( LANG.http_noun_desc ) ),
                            new XElement( "p", sDesc ),
                            new XElement( "hr" )
                        );
                    }
                    else
                    {
                        // Same element shape as the named branch, with the localized title in the
                        // first child and the key in the name element.
                        XElement xmlFunc = new XElement( Languages.getText( LANG.http_noun_func ), new Object[]
                            {
                                new XElement( Languages.getText( LANG.http_noun_func ) + Languages.getText( LANG.http_noun_name ), Languages.getText(sFuncName) ),
                                new XElement( Languages.getText( LANG.http_noun_name ), sFuncName ),
                                new XElement( Languages.getText( LANG.http_noun_params ), sParams ),
                                new XElement( Languages.getText( LANG.http_noun_desc ), sDesc )
                            }
                        );
                        xmlRoot.Add(xmlFunc);
                    }
                }
            }
            xml.Add( xmlRoot );

            return xml;
        }
    }
}
