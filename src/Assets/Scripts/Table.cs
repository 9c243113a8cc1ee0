/*
 * DebugTable is the row type DarkHero uploads for each logged error: its three strings are written
 * and read under keys matching their names, after the base class handles its own fields.
 */
using cn.bmob.io;
using cn.bmob.api;
using cn.bmob.http;
using cn.bmob.response;
using cn.bmob.exception;

public class DebugTable : BmobTable
{
    public string stackTrace { get; set; }
    public string condition { get; set; }
    public string ver { get; set; }

    public override void readFields(BmobInput input)
    {
        base.readFields(input);
        stackTrace = input.getString("stackTrace");
        condition = input.getString("condition");
        ver = input.getString("ver");
    }

    public override void write(BmobOutput output, bool all)
    {
        base.write(output, all);
        output.Put("stackTrace", stackTrace);
        output.Put("condition", condition);
        output.Put("ver", ver);
    }
}
