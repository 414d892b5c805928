/*
 * Base class for menu commands: visible by default, enabled only once cake retrieval is complete,
 * and its tooltip adds the retrieval-in-progress error until then.
 */
using System;
using UnityEngine;

public class Command : MonoBehaviour
{
	public Sprite							m_icon;
	public string							m_tooltip = string.Empty;



	public virtual void Execute()
	{
	}
	
	
	
	public virtual bool IsVisible()
	{
		return true;
	}
		
	
	
	public virtual bool IsEnabled()
	{
		return Level.Get().m_cakeRetrievalComplete;
	}
		
	
	
	public virtual string GenerateTooltip()
	{	
		string str = GameStrings.String(m_tooltip);
		
		if (!Level.Get().m_cakeRetrievalComplete)
		{
			str += "\n\n" + GameStrings.String("Error/CakeRetrievalInProgress");
		}	
			
		return str;
	}
}
