/*
 * Holds one tracking record of string fields with short names plus a numeric id, and converts it
 * to and from two forms. GetJsonObj and the JSONObject constructor handle the keyed JSON form.
 * GetCompressedString and the string constructor handle a colon-joined form that also carries rid,
 * b and trackId.
 */
using System;
using System.Timers;
using System.Text;
using System.Linq;

public class Tracking
{
	private string rid;
	private string k;
	private string p;
	private string c;
	private string o;
    private string f;
    private string g;
	private string s;
    private string b;
    private string cc;
    private string oid;
    private string co;

    /// <summary>
    /// Carried only by the compressed string form; the JSON form neither reads nor writes it.
    /// </summary>
    private int trackId;

	public string Rid {
		get {
			return this.rid;
		}
		set {
			rid = value;
		}
	}

	public string K {
		get {
			return this.k;
		}
		set {
			k = value;
		}
	}

	public string P {
		get {
			return this.p;
		}
		set {
			p = value;
		}
	}

	public string C {
		get {
			return this.c;
		}
		set {
			c = value;
		}
	}

	public string O {
		get {
			return this.o;
		}
		set {
			o = value;
		}
	}


    public string F
    {
        get
        {
            return this.f;
        }
        set
        {
            f = value;
        }
    }

    public string G
    {
        get
        {
            return this.g;
        }
        set
        {
            g = value;
        }
    }
    public string S {
		get {
			return this.s;
		}
		set {
			s = value;
		}
	}

    public string B
    {
        get
        {
            return this.b;
        }
        set
        {
            b = value;
        }
    }

    public string Cc
    {
        get
        {
            return this.cc;
        }
        set
        {
            cc = value;
        }
    }

    public string Oid
    {
        get
        {
            return this.oid;
        }
        set
        {
            oid = value;
        }
    }

    public string Co
    {
        get
        {
            return this.co;
        }
        set
        {
            co = value;
        }
    }

    public int TrackId
    {
        get
        {
            return this.trackId;
        }
        set
        {
            trackId = value;
        }
    }




    public Tracking()
    {
       
    }

	/// <summary>
	/// Reads ten fields by key; rid, b and trackId stay at their defaults here, although GetJsonObj
	/// writes rid and b.
	/// </summary>
	public Tracking(JSONObject j)
	{
		k = j.GetField("k").str;
		p = j.GetField("p").str;
		c = j.GetField("c").str;
		o = j.GetField("o").str;
        f = j.GetField("f").str;
        g = j.GetField("g").str;
        s = j.GetField("s").str;
        co = j.GetField("co").str;
        oid = j.GetField("oid").str;
        cc = j.GetField("cc").str;
     

    }

    public JSONObject GetJsonObj()
    {
        JSONObject jObj = new JSONObject();
        jObj.AddField("k", k);
        jObj.AddField("p", p);
        jObj.AddField("c", c);
        jObj.AddField("o", o);
        jObj.AddField("f", f);
        jObj.AddField("g", g);
        jObj.AddField("s", s);
        jObj.AddField("co", co);
        jObj.AddField("oid", oid);
        jObj.AddField("cc", cc);
        jObj.AddField("b", b);
        jObj.AddField("rid", rid);
        return jObj;
    }

    /// <summary>
    /// Joins 13 values in a fixed order, rid first and trackId last; a null field appends nothing,
    /// so it comes back as an empty string.
    /// </summary>
    public string GetCompressedString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append(rid);
        builder.Append(':');
        builder.Append(k);
        builder.Append(':');
        builder.Append(p);
        builder.Append(':');
        builder.Append(c);
        builder.Append(':');
        builder.Append(o);
        builder.Append(':');
        builder.Append(f);
        builder.Append(':');
        builder.Append(g);
        builder.Append(':');
        builder.Append(s);
        builder.Append(':');
        builder.Append(b);
        builder.Append(':');
        builder.Append(cc);
        builder.Append(':');
        builder.Append(oid);
        builder.Append(':');
        builder.Append(co);
        builder.Append(':');
        builder.Append(trackId);

        return builder.ToString();
    }
    /// <summary>
    /// Reads values by position in the order GetCompressedString writes them.
    /// </summary>
    public Tracking(string compressedString)
    {
        // The split has no escaping, so the format only round-trips when no field contains ':';
        // any extra colon shifts every later field.
        string[] data = compressedString.Split( new Char[] { ':'});
        rid = data[0];
        k = data[1];
        p = data[2];
        c = data[3];
        o = data[4];
        f = data[5];
        g = data[6];
        s = data[7];
        b = data[8];
        cc = data[9];
        oid = data[10];
        co = data[11];
        // The input needs at least 13 parts, with a numeric last part; otherwise indexing or
        // Convert.ToInt32 throws.
        trackId = System.Convert.ToInt32(data[12]);
    }
}
