/*
 * Pushes this object straight away from whatever enters its trigger for one second at 3 units per
 * second, about 3 units in all; each new entry restarts the push.
 */
using UnityEngine;
using HashTable = System.Collections.Hashtable;

using Gameplay;


public class FoodAvoidance : MonoBehaviour {
  float m_avoidEndTime;
  Vector3 m_avoidDirection;
  float AVOID_SPEED = 3.0f;
  
  void Start() {
  }
  
  void Update() {
    if (Time.time < m_avoidEndTime) {
      transform.position += m_avoidDirection * Time.deltaTime * AVOID_SPEED;
    }
  }

  void OnTriggerEnter(Collider collInfo) {
    m_avoidEndTime = Time.time + 1f;
    m_avoidDirection = (transform.position - collInfo.gameObject.transform.position).normalized;
  }
}
