/*
 * A serializable value box for saved game data. Each setter fills one field and each getter
 * returns it, with no record of which kind was stored, so callers must read with the getter that
 * matches the setter they used. Vector3, Color and Quaternion all share the _nums array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameDataValue {
	public float _f;
	public string _s;
	public bool _b;
	public int _i;
	public float[] _nums;
	public List<string> _strings;

	public List<ItemUpgrade> _itemUpgrades;
	public Dictionary<string, LevelResource> _levelResources;
	public Dictionary<string, SpawnItem> _spawnItems;
	public List<GeoTagAudio> _geoTags;
	public Dictionary<string, PrunedStorylineKey> _prunedStorylineKeys;
	public DialCode _dialCode;
	public RebootDialCode _rebootDialCode;

	public virtual float GetFloat() {	return _f; }
	public virtual List<ItemUpgrade> GetItemUpgrades() {	return _itemUpgrades; }
	public virtual Dictionary<string, LevelResource> GetLevelResources() {	return _levelResources; }
	public virtual Dictionary<string, SpawnItem> GetSpawnItems() {	return _spawnItems; }
	public virtual List<GeoTagAudio> GetGeoTags() {	return _geoTags; }
	public virtual Dictionary<string, PrunedStorylineKey> GetPrunedStorylineKeys() {	return _prunedStorylineKeys; }
	public virtual string GetString() {	return _s; }
	public virtual List<string> GetStrings() { return _strings; }
	public virtual bool GetBoolean() {	return _b; }
	public virtual int GetInt() {	return _i; }
	/// <summary>
	/// Vector3 reads indices 0–2 while Color and Quaternion read 0–3. GetColor or GetQuaternion
	/// after SetVector3 therefore throws an IndexOutOfRangeException on the three-element array.
	/// </summary>
	public virtual Vector3 GetVector3() {	return new Vector3(_nums[0], _nums[1], _nums[2]); }
	public virtual Color GetColor() {	return new Color(_nums [0], _nums [1], _nums [2], _nums [3]); }
	public virtual Quaternion GetQuaternion() { return new Quaternion(_nums[0], _nums[1], _nums[2], _nums[3]); }
	public virtual float[] GetFloats() {	return _nums; }
	public virtual DialCode GetDialCode() {	return _dialCode; }
	public virtual RebootDialCode GetRebootDialCode() { return _rebootDialCode; }

	// SIMPLE SETTERS
	public virtual void SetFloat(float v) { _f = v; }
	public virtual void SetItemUpgrades(List<ItemUpgrade> v) { _itemUpgrades = v; }
	public virtual void SetLevelResources(Dictionary<string, LevelResource> v) { _levelResources = v; }
	public virtual void SetSpawnItems(Dictionary<string, SpawnItem> v) { _spawnItems = v; }
	public virtual void SetGeoTags(List<GeoTagAudio> v) { _geoTags = v; }
	public virtual void SetPrunedStorylineKeys(Dictionary<string, PrunedStorylineKey> v) { _prunedStorylineKeys = v; }
	public virtual void SetString(string v) { _s = v; }
	public virtual void SetStrings(List<string> v) { _strings = v; }
	public virtual void SetBoolean(bool v) { _b = v; }
	public virtual void SetInt(int v) { _i = v; }
	/// <summary>
	/// Each of these setters builds a new array. SetColor(Color.red) stores {1, 0, 0, 1}, and
	/// SetQuaternion stores x, y, z, w, the same order GetQuaternion passes to the constructor.
	/// </summary>
	public virtual void SetVector3(Vector3 v) { _nums = new float[]{ v.x, v.y, v.z }; }
	public virtual void SetColor(Color v) { _nums = new float[] { v.r, v.g, v.b, v.a }; }
	public virtual void SetQuaternion(Quaternion v) { _nums = new float[]{ v.x, v.y, v.z, v.w }; }
	/// <summary>
	/// Keeps the caller's array itself, so later changes to that array show up in GetFloats and in
	/// the vector, colour and quaternion getters.
	/// </summary>
	public virtual void SetFloats(float[] v) { _nums = v; }
	public virtual void SetDialCode(DialCode dc) { _dialCode = dc; }
	public virtual void SetRebootDialCode(RebootDialCode dc) { _rebootDialCode = dc; }
}
