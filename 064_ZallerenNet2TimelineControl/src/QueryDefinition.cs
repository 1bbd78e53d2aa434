/*
 * Plain container for a query's time range, user id list and type, with IsVisible and ShowMessage
 * starting false.
 */
using System;

namespace Zalleren.Net2.Timeline.Control
{
    public class QueryDefinition
	{
	    public QueryDefinition()
        {
		    IsVisible = false;
		    ShowMessage = false;
	    }


	    public DateTime StartTime;    
	    public DateTime EndTime;    
	    public string UserIdList;    
	    public QueryType QueryType;    
	    public bool IsVisible;
	    public bool	ShowMessage;    
    }
}
