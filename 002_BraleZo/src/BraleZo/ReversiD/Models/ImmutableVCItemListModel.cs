/*
 * Turns a JSON node's "item" array into a read-only, indexable list of virtual-currency items. The
 * constructor parses each array element into an ImmutableVCItemModel. Lookups by item id then scan
 * that list in order through the enumerator, and the stamina, continue and box-slot properties are
 * shortcuts for such lookups.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Models
{

  /// <summary>
  /// 仮想通貨アイテムのリストを返す
  /// </summary>
  public class ImmutableVCItemListModel : AppModel, IEnumerable
  {

    // 
    #region Members

    protected List<ImmutableVCItemModel> mList;

    #endregion


    // 
    #region Accessor

    /// <summary>
    /// 仮想通貨アイテムの数を返す
    /// </summary>
    public int Count
    {
      // Zero when the node had no usable item array, since parsing then adds nothing.
      get { return mList.Count; }
    }

    public ImmutableVCItemModel RecoveryStaminaItem { get { return GetItemById(VCItemId.RECOVERY); } }
    public ImmutableVCItemModel ContinueGameItem { get { return GetItemById(VCItemId.CONTINUEGAME); } }
    public ImmutableVCItemModel AddMaxBoxSlotItem { get { return GetItemById(VCItemId.ADDCARDBOXSLOT); } }

    public ImmutableVCItemModel GetItemById(VCItemId itemId)
    {
      // Linear scan in list order: the first item with a matching id wins, and null comes back
      // when none matches, so the three shortcut properties can be null.
      foreach(ImmutableVCItemModel item in this) {
        if(item.ItemId == itemId) {
          return item;
        }
      }

      return null;
    }

    /// <summary>
    /// indexで指定したimmutableVCItemModelを返す
    /// </summary>
    public ImmutableVCItemModel this [int index]
    { 
      get { return mList [index]; }
    }

    #endregion


    // 
    #region Initializers

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ImmutableVCItemListModel(JSONNode node)
    {
      // The list is created before Parse runs, so it is never null even when parsing adds nothing.
      mList = new List<ImmutableVCItemModel>();

      Parse(node);
    }
  
    #endregion


    // 
    #region Methods

    /// <summary>
    /// <para>foreachで取り出したとき、ここで作ったEnumeratorは、ImmutableVCItemModelを返す</para>
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      return new ListEnumerator <ImmutableVCItemModel>(mList);
    }
  
    public override string ToString()
    {
      return string.Format("[ImmutableVCItemListModel: NumOfVCItems={0}]", Count);
    }

    #endregion

    
    #region Parser

    /// <summary>
    /// 渡されたJSONNodeを元にパースします。
    /// </summary>
    /// <param name="node">
    /// JSONNode
    /// </param>
    protected void Parse(JSONNode node)
    {
      // When ValidateJSONValue rejects the item value, only a warning is logged and the list stays
      // empty instead of throwing.
      if (!ValidateJSONValue(node, "item"))
      {
        UnityEngine.Debug.LogWarning("item is empty.");
        return;
      }
      
      var itemArray = node["item"].AsArray;
      
      foreach (JSONNode item in itemArray)
      {
        mList.Add(new ImmutableVCItemModel(item));
      }
    }

    #endregion
    
  }

}
