/*
 * Holds the player's currency state as one storage part. Its setters mark the part changed, and
 * those for exp, coins, diamonds and energy also fire a CurrencyChangedEvent. Props counts sit in
 * a flat array that is searched in order. IncProps and DecProps first append an entry for an id
 * the player never had, seeded from GetProps, and log changes that carry a reason through LogMan.
 * The change-mark overrides also look at each props entry, so a change inside one counts as a
 * change of this part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The player's level, exp, coins, diamonds, energy, purchases and props (_props: k = props id,
// v = count). preCoins/preDiamonds hold rewards not yet handed over; MergeCurrency hands them over.
// Energy comes back one point every globals.energyInterval minutes, counted from _energyTime, up
// to globals.energyMax.
[Serializable]
public class StorageCurrency : StorageItem
{
	public int _lv = 1;
	public int _exp;
	public int _coins;
	public int _preCoins;
	public int _diamonds;
	public int _preDiamonds;
	public int _energies;
	public long _energyTime;
	public long _energyUnlimitTime;
	public int _purchase;
	public double _totalPaymentUS;
	/// <summary>
	/// FindProps replaces this whole array when it appends an entry, so a reference kept to the old
	/// array misses later entries.
	/// </summary>
	public StorageKV[] _props = new StorageKV[]{};

	//========================================================================
	public int lv {
		get{ 
			return _lv; 
		}
	}

	// Exp counts within the current level: each level reached takes its exp off, and its coins and
	// gems wait in preCoins/preDiamonds until the level-up window (ChefLevelUpController) is closed.
	public int exp {
		get{ 
			return _exp; 
		}
		set {
			this.IsDirty = true;
			_exp = value; 
			TableChefLevel next = TableManager.GetChefLevelByID(_lv + 1);
			// Example: at lv 1, where level 2 needs 100 and level 3 needs 120, setting exp to 250
			// gives lv 3 with exp 30. No next row, or a row with exp 0, ends the loop, and the exp
			// is then kept as it is.
			while (next != null && next.exp > 0 && _exp >= next.exp){
				_exp -= next.exp;
				_lv++;
				_preCoins += next.coins;
				_preDiamonds += next.gems;
				// One popup opens for each level gained, each given the new level.
				Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/level_up", null, _lv);
				next = TableManager.GetChefLevelByID(_lv + 1);
			}
			// Fires once, after all level-ups, whether or not a level was gained.
			Changed(CurrencyChangedEvent.CurrencyType.Exp);
		}
	}

	public int coins {
		get{ 
			return _coins; 
		}
		set {
			this.IsDirty = true;
			_coins = value; 
			Changed(CurrencyChangedEvent.CurrencyType.Coin);
		}
	}

	public int preCoins {
		get{ 
			return _preCoins; 
		}
		set {
			this.IsDirty = true;
			// Unlike coins, setting this fires no CurrencyChangedEvent.
			_preCoins = value; 
		}
	}

	public int diamonds {
		get{ 
			return _diamonds; 
		}
		set {
			this.IsDirty = true;
			_diamonds = value; 
			Changed(CurrencyChangedEvent.CurrencyType.Diamond);
		}
	}

	public int preDiamonds {
		get{ 
			return _preDiamonds; 
		}
		set {
			this.IsDirty = true;
			// Like preCoins, this fires no event.
			_preDiamonds = value; 
		}
	}

	public int energies {
		get{ 
			return _energies; 
		}
		set {
			// The recovery clock starts when the energy falls below the maximum.
			if (IsEnergyFull() && value < Singleton<Globals>.Instance.V.energyMax){
				_energyTime = Utils.TotalSeconds();
			}
			this.IsDirty = true;
			_energies = value; 
			Changed(CurrencyChangedEvent.CurrencyType.Energy);
		}
	}

	public long EnergyUnlimitTime {
		get{ 
			return _energyUnlimitTime; 
		}
		set {
			this.IsDirty = true;
			_energyUnlimitTime = value; 
		}
	}

	public int purchase {
		get{ 
			return _purchase; 
		}
	}

	public int PurchaseCount {
		get{ 
			return _purchase; 
		}
		set {
			this.IsDirty = true;
			_purchase = value; 
		}
	}

	public double TotalPaymentUS {
		get{ 
			return _totalPaymentUS; 
		}
		set {
			this.IsDirty = true;
			_totalPaymentUS = value; 
		}
	}

	//========================================================================
	public void MergeCurrency()
	{
		Singleton<CoinManager>.Instance.MergeCoin();
		Singleton<DiamondManager>.Instance.MergeDiamond();
	}

	public bool IsEnergyFull()
	{
		return _energies >= Singleton<Globals>.Instance.V.energyMax;
	}

	// Adds the points recovered since _energyTime; the clock keeps the part of an interval not used.
	public void FitEnergy()
	{
		// Minutes to seconds; 60L keeps the product a long.
		long interval = Singleton<Globals>.Instance.V.energyInterval * 60L;
		if (IsEnergyFull() || interval <= 0){
			return;
		}
		// Example: with a 300 s interval and 700 s gone, count is 2, and the clock moves 600 s,
		// keeping 100 s toward the next point.
		long count = (Utils.TotalSeconds() - _energyTime) / interval;
		if (count > 0){
			_energyTime += count * interval;
			// Capped at energyMax. The clock was moved first and energy is below the maximum here,
			// so the setter leaves _energyTime alone.
			energies = (int)Math.Min(Singleton<Globals>.Instance.V.energyMax, _energies + count);
		}
	}

	// Seconds until the next point comes back.
	public long GetRecoverEnergyTime()
	{
		long interval = Singleton<Globals>.Instance.V.energyInterval * 60L;
		// Clamped to 0 once the point is already due.
		return Math.Max(0, _energyTime + interval - Utils.TotalSeconds());
	}

	// A props the player never had counts as its table's initial amount.
	public int GetProps(int id)
	{
		StorageKV kv = FindProps(id, false);
		if (kv != null){
			return kv.v;
		}
		TableProps table = TableManager.GetPropsByID(id);
		// An id with no table row counts as 0.
		return table != null ? table.initial : 0;
	}

	public void IncProps(int id, int count, string reason)
	{
		StorageKV kv = FindProps(id, true);
		kv.v += count;
		PropsChanged(id, count, reason, kv.v);
	}

	public void DecProps(int id, int count, string reason)
	{
		StorageKV kv = FindProps(id, true);
		// The amount removed is capped at the current count. Example: holding 2 and asking for 5
		// removes 2 and logs -2.
		count = Math.Min(count, kv.v);
		kv.v -= count;
		PropsChanged(id, -count, reason, kv.v);
	}

	private StorageKV FindProps(int id, bool create)
	{
		for (int i = 0; i < _props.Length; ++i){
			if (_props[i].k == id){
				return _props[i];
			}
		}
		if (!create){
			return null;
		}
		// Seeded with GetProps, which calls FindProps without create and so falls through to the
		// table's initial amount instead of recursing.
		StorageKV kv = new StorageKV() { k = id, v = GetProps(id) };
		List<StorageKV> list = new List<StorageKV>(_props);
		list.Add(kv);
		this.IsDirty = true;
		_props = list.ToArray();
		return kv;
	}

	private void PropsChanged(int id, int delta, string reason, int current)
	{
		// A null or empty reason skips the log. An id with no table row is logged under its
		// number.
		if (!string.IsNullOrEmpty(reason)){
			TableProps table = TableManager.GetPropsByID(id);
			Singleton<LogMan>.Instance.ItemChangeRecord(table != null ? table.logName : id.ToString(), delta, reason, id, current);
		}
	}

	private void Changed(CurrencyChangedEvent.CurrencyType type)
	{
		// The type is set on the returned message before Trigger sends it.
		CurrencyChangedEvent message = EventManager.Instance.Trigger<CurrencyChangedEvent>();
		message.type = type;
		message.Trigger();
	}

	//========================================================================
	public override bool IsDirty{
		get{ 
			if (this.flag.isDirty){
				return true;				
			}
			for (int i=0;i<this._props.Length;++i){
				// A change inside any props entry counts as a change of the whole part.
				if (this._props[i].IsDirty){
					return true;							
				}
			}
			return false;
		}
	
		set {
			// Only this part's own flag is set; the props entries keep their marks.
			this.flag.isDirty = value;
		}
	}

	public override bool IsAutoDirty{
		get{ 
			if (this.flag.isAutoDirty){
				return true;				
			}
			for (int i=0;i<this._props.Length;++i){
				if (this._props[i].IsAutoDirty){
					return true;							
				}
			}
			return false;
		}
	
		set {
			// Unlike IsDirty, this also sets each entry, so one save clears every mark.
			this.flag.isAutoDirty = value;
			for (int i=0;i<this._props.Length;++i){
				this._props[i].IsAutoDirty = value;
			}
		}
	}

	public override void MergeDirty() 
	{		
		base.MergeDirty();
		for (int i=0;i<this._props.Length;++i){
			// Each entry gets its upload mark back as well, after the part's own.
			this._props[i].MergeDirty();
		}
	}

	public override void CacheAndResetDirty() 
	{
		base.CacheAndResetDirty();
		for (int i=0;i<this._props.Length;++i){
			// Each entry sets its upload mark aside as well, after the part's own.
			this._props[i].CacheAndResetDirty();
		}
	}
}
