/*
 * Spawns items and bombs into the arena's spawn zones using static state that Init gathers once
 * per scene: the item and explosion prefabs, the ritual bases and spawn zones found as children of
 * the RitualBases and SpawnZones scene objects, and a bomb queue owned by the caller. Each
 * spawning function creates an item from the one prefab, sets its type, state and zone, and
 * usually marks the zone occupied. Nullify must run before Init is called again, since Init adds
 * to the lists rather than replacing them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvbeNia {
	public class ItemUtils {
		private static GameObject item;
		private static GameObject explosion;
		private static GameObject basesParent;
		private static GameObject spawnZonesParent;

		public ItemUtils() {
		}

		private static List<SpawnZone> spawnZones = new List<SpawnZone>();
		private static List<RitualBase> ritualBases = new List<RitualBase>();
		private static List<bool> bombQueue = new List<bool>();

		public static void Init(List<bool> _bombQueue) {
			item = Resources.Load("Prefabs/Gameplay/Item") as GameObject;
			explosion = Resources.Load("Prefabs/VisualEffects/Explosion/Explosion(More)") as GameObject;
			basesParent = GameObject.Find("RitualBases");
			spawnZonesParent = GameObject.Find("SpawnZones");
			// Stores the caller's list itself, so removals made here are seen by the caller and
			// the other way round.
			bombQueue = _bombQueue;

			for (int i = 0; i < basesParent.transform.childCount; i++) {
				RitualBase ritualBase = basesParent.transform.GetChild(i).GetComponent<RitualBase>();
				ritualBases.Add(ritualBase);
			}

			for (int i = 0; i < spawnZonesParent.transform.childCount; i++) {
				SpawnZone spawnZone = spawnZonesParent.transform.GetChild(i).GetComponent<SpawnZone>();
				spawnZones.Add(spawnZone);
			}
		}

		public static void Nullify() {
			spawnZones = new List<SpawnZone>();
			ritualBases = new List<RitualBase>();
			bombQueue = new List<bool>();
			ControlUtils.Nullify();
		}

		public static GameObject InitialiseRandomItem(SpawnZone _spawnZone, ItemState _state) {
			GameObject newItem = Object.Instantiate(item, _spawnZone.transform.position, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
			// Chooses among the enum's first count-minus-four values; its ten names give indices 0
			// to 5, since the integer Random.Range excludes its maximum.
			int typeCount = System.Enum.GetNames(typeof(ItemType)).Length - 4;
			int randomType = Random.Range(0, typeCount);
			newItem.GetComponent<ItemPrefab>().Initiliase((ItemType)randomType, _state, _spawnZone);
			_spawnZone.ZoneItem = newItem;
			_spawnZone.Occupied = true;
			return newItem;
		}

		public static GameObject InitialiseItemAlgorithm(SpawnZone _spawnZone, ItemState _state) {
			// Each queued entry, whatever its value, turns one spawn into a bomb, and this happens
			// before the check for an item already in the zone.
			if (bombQueue.Count > 0) {
				bombQueue.RemoveAt(0);
				return InitialiseBombItem(_spawnZone.transform.position, _spawnZone);
			}

			if (_spawnZone.gameObject.GetComponentInChildren<ItemPrefab>() != null) {
				return null;
			}

			// One request per ritual base, duplicates included; with no bases SelectItem has
			// nothing to pick from and throws.
			List<ItemType> requests = new List<ItemType>();
			foreach (RitualBase ritualBase in ritualBases) {
				requests.Add(ritualBase.DesiredItem);
			}
			Debug.Log("BASES: " + requests.Count);

			ItemType chosenType = SelectItem(requests);
			GameObject newItem = Object.Instantiate(item, _spawnZone.transform.position, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
			newItem.GetComponent<ItemPrefab>().Initiliase(chosenType, _state, _spawnZone);
			_spawnZone.ZoneItem = newItem;
			_spawnZone.Occupied = true;
			return newItem;
		}

		public static GameObject InitialiseSpecificItem(SpawnZone _spawnZone, ItemState _state, ItemType _type) {
			GameObject newItem = Object.Instantiate(item, _spawnZone.transform.position, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
			newItem.GetComponent<ItemPrefab>().Initiliase(_type, _state, _spawnZone);
			_spawnZone.ZoneItem = newItem;
			_spawnZone.Occupied = true;
			return newItem;
		}

		public static GameObject InitialiseBombItem(Vector3 position, SpawnZone _spawnZone) {
			GameObject bomb = Object.Instantiate(item, position, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
			// A null zone lets a bomb be placed anywhere; with a zone, the zone is marked occupied
			// and holds the bomb as its ZoneItem.
			if (_spawnZone == null) {
				bomb.GetComponent<ItemPrefab>().Initiliase(ItemType.Bomb, ItemState.Stationary, null);
			} else {
				bomb.GetComponent<ItemPrefab>().Initiliase(ItemType.Bomb, ItemState.Stationary, _spawnZone);
				_spawnZone.ZoneItem = bomb;
				_spawnZone.Occupied = true;
			}
			AttachBombParts(bomb, position);
			return bomb;
		}

		public static GameObject InitialiseBombOnZone(SpawnZone _spawnZone) {
			// Any child on the zone transform counts as taken; this path sets neither Occupied nor
			// ZoneItem.
			if (_spawnZone.transform.childCount != 0) {
				return null;
			}

			Vector3 zonePosition = _spawnZone.transform.position;
			GameObject bomb = Object.Instantiate(item, zonePosition, Quaternion.Euler(Vector3.zero)) as GameObject;
			bomb.GetComponent<ItemPrefab>().Initiliase(ItemType.Bomb, ItemState.Stationary, _spawnZone);
			AttachBombParts(bomb, zonePosition);
			return bomb;
		}

		// Adds the bomb behaviour, its animation, flash material, explosion effect and blast radius trigger
		private static void AttachBombParts(GameObject bomb, Vector3 explosionPosition) {
			bomb.AddComponent<Bomb>();
			// The explosion effect is spawned now and parented to the bomb, so it moves and is
			// destroyed with the bomb.
			GameObject explosionEffect = Object.Instantiate(explosion, explosionPosition, Quaternion.Euler(Vector3.zero)) as GameObject;

			Animator bombAnimator = bomb.AddComponent<Animator>();
			bombAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animators/Bomb_AC");
			SpriteRenderer bombRenderer = bomb.GetComponent<SpriteRenderer>();
			bombRenderer.material = Resources.Load<Material>("Materials/Flash");
			explosionEffect.transform.parent = bomb.transform;

			GameObject blastRadius = new GameObject();
			blastRadius.name = "BombExplosionRadius";
			blastRadius.transform.parent = bomb.transform;
			blastRadius.transform.position = bomb.transform.position;

			CircleCollider2D radiusCollider = blastRadius.AddComponent<CircleCollider2D>();
			radiusCollider.radius = 1.85f;
			// A kinematic, never-sleeping Rigidbody2D keeps the trigger reporting contacts while
			// the bomb stands still.
			Rigidbody2D radiusBody = blastRadius.AddComponent<Rigidbody2D>();
			radiusBody.sleepMode = RigidbodySleepMode2D.NeverSleep;
			radiusBody.isKinematic = true;

			bomb.GetComponent<Bomb>().RadiusCollider = blastRadius.GetComponent<Collider2D>();
			radiusCollider.isTrigger = true;
			// Setting tag on the collider tags the whole blast radius object; the tag must exist
			// in the project's tag list or Unity throws.
			radiusCollider.tag = "BombExplosion";
		}

		public static GameObject InitialiseNonDuplicateItem(SpawnZone _spawnZone, ItemState _state) {
			if (_spawnZone.gameObject.transform.childCount != 0) {
				return null;
			}

			ItemType chosenType = ItemType.NULL;
			// Counts items per type over occupied zones; every occupied zone needs a ZoneItem
			// whose type index is below 6.
			int[] typeCounts = new int[6];
			foreach (SpawnZone zone in spawnZones) {
				if (zone.Occupied) {
					ItemPrefab zoneItem = zone.ZoneItem.GetComponent<ItemPrefab>();
					typeCounts[(int)zoneItem.Item.Type]++;
				}
			}

			List<ItemType> missingTypes = new List<ItemType>();
			// Types 0 to 5 that no zone holds are candidates, e.g. counts [1,0,2,0,1,1] leave
			// types 1 and 3.
			for (int i = 0; i < typeCounts.Length; i++) {
				if (typeCounts[i] == 0) {
					missingTypes.Add((ItemType)i);
				}
			}

			// When every type is present, falls back to a random item, always Stationary whatever
			// _state is.
			if (missingTypes.Count == 0) {
				return InitialiseRandomItem(_spawnZone, ItemState.Stationary);
			}

			if (missingTypes.Count == 1) {
				chosenType = missingTypes[0];
			} else {
				chosenType = missingTypes[Random.Range(0, missingTypes.Count)];
			}

			return InitialiseSpecificItem(_spawnZone, _state, chosenType);
		}

		public static void InitialiseRequiredProximalItem(int baseIndex) {
			ItemType desiredType = ritualBases[baseIndex].DesiredItem;
			float closestDistance = float.PositiveInfinity;
			int closestZone = 0;

			// The nearest unoccupied zone to the base wins; if every zone is occupied, closestZone
			// stays 0 and the item still goes into the first zone.
			for (int i = 0; i < spawnZones.Count; i++) {
				if (spawnZones[i].Occupied) {
					continue;
				}
				float distance = (spawnZones[i].transform.position - ritualBases[baseIndex].transform.position).magnitude;
				if (distance < closestDistance) {
					closestDistance = distance;
					closestZone = i;
				}
			}

			InitialiseSpecificItem(spawnZones[closestZone], ItemState.Stationary, desiredType);
		}

		/// <summary>
		/// Picks a random request and, if an occupied zone already holds that type, removes every
		/// copy of it and picks again from the rest. If every request is already on the field, the
		/// last pick is kept and a duplicate is spawned. E.g. requests [A, B, A] with an A in play:
		/// A is picked, both A entries are removed, and B is returned.
		/// </summary>
		private static ItemType SelectItem(List<ItemType> baseRequests) {
			ItemType selected = ItemType.NULL;
			selected = baseRequests[Random.Range(0, baseRequests.Count)];

			foreach (SpawnZone zone in spawnZones) {
				if (!zone.Occupied || zone.ZoneItem == null) {
					continue;
				}

				ItemType zoneItemType = zone.ZoneItem.GetComponent<ItemPrefab>().Item.Type;
				if (selected == zoneItemType) {
					// This also shortens the caller's list, since the same list object is passed
					// down.
					baseRequests.RemoveAll(existingType => existingType == zoneItemType);
					if (baseRequests.Count > 0) {
						selected = SelectItem(baseRequests);
					}
				}
			}

			return selected;
		}

		public static List<RitualBase> RitualBases
		{
			get
			{
				return ritualBases;
			}
		}

		public static List<SpawnZone> SpawnZones
		{
			get
			{
				return spawnZones;
			}
		}

		public static List<bool> BombQueue
		{
			get
			{
				return bombQueue;
			}
		}
	}
}
