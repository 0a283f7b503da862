/*
 * One read-only row of the API error table: an APIStatus with its display message and an
 * APIStatusType category, which defaults to NORMAL when not given. ToString prints all three.
 */
using System;

/// <summary>
/// APIエラーテーブル用クラス
/// 各参照カラムは必要に応じて利用
/// </summary>
public class APIStatusInfo
{
    public APIStatusInfo(
        APIStatus status,
        string message,
        APIStatusType type = APIStatusType.NORMAL)
    {
        Status = status;
        Type = type;
        Message = message;
    }

    public APIStatus Status { get; private set; }

    public APIStatusType Type { get; private set; }

    public string Message { get; private set; }
    
    public override string ToString()
    {
        return string.Format("Status:{0}, Message:{1}, Type:{2}",
            Status,
            Message,
            Type);
    }
}
