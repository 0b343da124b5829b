/*
 * Holds EnDone, the outcome codes: None, Ok, NotImplemented and three error kinds.
 */
namespace XUtils.Commun;

public class CommunConsts
{
    public enum EnDone { None, Ok, NotImplemented, OsErr, DevErr, AppErr }
}
