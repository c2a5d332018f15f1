/*
 * Holds the parameters of two resource-list queries, each with the GetResListFinished callback to
 * run when it finishes. ResourSearch carries category, keywords, Index, Offset, coverage and Prop
 * as strings. ListResourSearch carries an include value and a list of GUIDs. Both constructors
 * only copy their arguments into public fields.
 */
using System.Collections.Generic;
namespace ResTransfer.HttpClient.NDRHttpClient
{
    public class ResourSearch
    {
        public string CategoryID;
        public string KeyWords;
        public string Index ;
        public string Offset;
        public string Coverage;
        public string Prop;
        public GetResListFinished finished;
        public ResourSearch(string strCategoryID, string strKeyWords, string strIndex, string strOffset, string strCoverage, string  strProp, GetResListFinished callback)
        {

            CategoryID = strCategoryID;
            KeyWords = strKeyWords;
            Index = strIndex;
            Offset = strOffset;
            Coverage= strCoverage;
            Prop= strProp;
            finished = callback;

        }
    }

    public class ListResourSearch
    {
        public string InClude;
        public List<string> ListGuids;
        public GetResListFinished finished;
        public ListResourSearch(string include, List<string> listguids, GetResListFinished callback)
        {
            InClude= include;
            ListGuids = listguids;
            finished = callback;

        }
    }
}
