/*
 * Holds one media item, a photograph or a movie, chosen by whichever constructor is called; the
 * other field stays unset.
 */
using System;
using UnityEngine;

[Serializable()]
public class PlayerMedia
{
	private Texture2D photograph;		
	private MovieTexture movie;
 
	public PlayerMedia (Texture2D ph)
	{
		photograph = ph;
	}

	public PlayerMedia (MovieTexture mov)
	{
		movie = mov;
	}

	public virtual Texture2D GetPhotograph()
	{
		return photograph;
	}

	public virtual MovieTexture GetMovie()
	{
		return movie;
	}

	public virtual string GetName()	
	{
		if (photograph)
		{
			return photograph.name;
		}
		// Falls back to the movie's name whenever no photograph was given.
		return movie.name;
	}

	public virtual bool HasPhotograph()	
	{
		return photograph ? true : false;
	}

	public virtual bool HasMovie()	
	{
		return movie ? true : false;
	}
}
