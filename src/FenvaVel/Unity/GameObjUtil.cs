/*
 * Helpers for Unity GameObject hierarchies: component lookups that log an error instead of
 * throwing, recursive walks over a transform tree that set active state, layer or arbitrary
 * properties, name-based searches, an ancestry test and removal of clone/instance name suffixes.
 * The lookup helpers share one pattern: inside a try block a missing result is made to throw, so
 * the catch logs the object and the exception and the method returns its default value.
 * TreeSnapshot records which parts of a tree are active so the tree can be switched off and later
 * put back as it was, with chosen nodes left alone. TreeComponentMonitor caches a component found
 * through the first enabled key component in a tree and re-checks it on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace FenvaVel.Unity
{
    public static class GameObjUtil
    {
        /// <summary>
        /// Returns Object's typed Component or logs an error.
        /// Use for situations in which we fully expect some Component to exist
        /// </summary>
        /// <typeparam name="T">Any Component type</typeparam>
        /// <param name="gameObj">Object to search for Component in -- THIS OBJECT ITSELF MUST EXIST!</param>
        public static T GetComponent<T>(GameObject gameObj) where T : Component
        {
            T component = null;
            try
            {
                component = gameObj.GetComponent<T>();
                // Calling Equals on a null reference throws NullReferenceException, so a missing
                // component goes to the catch block and its log; the result of Equals is
                // discarded.
                component.Equals(null);
            }
            catch (Exception x)
            {
                // A null gameObj also ends up here, because gameObj.GetComponent throws first; the
                // message then prints "NULL" as the object name.
                Debug.Error("Could not find Component<" + typeof(T) + "> in object '" +
                    (gameObj != null ? gameObj.name : "NULL") + "'!\n" +
                    x.GetType() + " -> " + x.Message);
            }
            // Null when the lookup failed, so callers that carry on after the logged error still
            // need a null check.
            return component;
        }

        /// <summary>
        /// Returns Object's typed Component or logs an error.
        /// Use for situations in which we fully expect some Component to exist
        /// </summary>
        /// <typeparam name="T">Any Component type</typeparam>
        /// <param name="comp">Component to search for Component in -- THE COMPONENT ITSELF MUST EXIST!</param>
        public static T GetComponent<T>(Component comp) where T : Component
        {
            T component = null;
            try
            {
                component = comp.GetComponent<T>();
                // Same null probe as the GameObject overload, starting from any component on the
                // object.
                component.Equals(null);
            }
            catch (Exception x)
            {
                Debug.Error("Could not find Component<" + typeof(T) + "> in object '" +
                    (comp != null ? comp.name : "NULL") + "'!\n" +
                    x.GetType() + " -> " + x.Message);
            }
            return component;
        }

        public static T GetComponent<T>(string objName) where T : Component
        {
            T component = null;
            try
            {
                // GameObject.Find returns null when no active object has that name, and the
                // chained GetComponent call then throws into the catch block.
                component = GameObject.Find(objName).GetComponent<T>();
                component.Equals(null);
            }
            catch (Exception x)
            {
                Debug.Error("Could not find Component<" + typeof(T) + "> in object '" +
                    objName + "'!\n" +
                    x.GetType() + " -> " + x.Message);
            }
            return component;
        }

        public static T[] GetComponents<T>(GameObject gameObj) where T : Component
        {
            // Returned as-is when the lookup itself throws, for example on a null gameObj, so
            // callers get an empty array rather than null.
            T[] components = new T[0];
            try
            {
                components = gameObj.GetComponents<T>();
                // Indexing an empty result throws IndexOutOfRangeException, so finding no
                // components is logged as an error; the empty array Unity returned is still passed
                // back.
                components[0].Equals(null);
            }
            catch (Exception x)
            {
                Debug.Error("Error finding Components<" + typeof(T) + "> in object '" +
                    (gameObj != null ? gameObj.name : "NULL") + "'!\n" +
                    x.GetType() + " -> " + x.Message);
            }
            return components;
        }

        public static T[] GetComponents<T>(Component comp) where T : Component
        {
            T[] components = new T[0];
            try
            {
                components = comp.GetComponents<T>();
                // Same empty-array probe as the GameObject overload.
                components[0].Equals(null);
            }
            catch (Exception x)
            {
                Debug.Error("Error finding Components<" + typeof(T) + "> in object '" +
                    (comp != null ? comp.name : "NULL") + "'!\n" +
                    x.GetType() + " -> " + x.Message);
            }
            return components;
        }

        public static T[] GetComponents<T>(string objName) where T : Component
        {
            T[] components = new T[0];
            try
            {
                // An unknown name makes Find return null, so the chained call throws and the
                // initial empty array is returned.
                components = GameObject.Find(objName).GetComponents<T>();
                components[0].Equals(null);
            }
            catch (Exception x)
            {
                Debug.Error("Could not find Components<" + typeof(T) + "> in object '" +
                    objName + "'!\n" +
                    x.GetType() + " -> " + x.Message);
            }
            return components;
        }

        /// <summary>
        /// Enforces that the object has one and only one component of a given type
        /// </summary>
        public static T GetUniqueComponentInChildren<T>(GameObject gameObj) where T : Component
        {
            T component = null;
            try
            {
                // GetComponentsInChildren also searches gameObj itself, so a match on the root
                // counts toward the uniqueness check.
                T[] components = gameObj.GetComponentsInChildren<T>();
                Debug.Assert(components.Length <= 1, "Found too many components of type '" +
                    typeof(T).Name + "' in object '" + gameObj.name + "'!");
                // With no matches this index throws, and the catch logs it and leaves the result
                // null; with several matches the assertion above reports the count.
                component = components[0];
                component.Equals(null);
            }
            catch (Exception x)
            {
                Debug.Error("Could not find Component<" + typeof(T) + "> in object '" +
                    (gameObj != null ? gameObj.name : "NULL") + "'!\n" +
                    x.GetType() + " -> " + x.Message);
            }
            return component;
        }

        public static T GetUniqueComponentInChildren<T>(Component comp) where T : Component
        {
            T component = null;
            try
            {
                T[] components = comp.GetComponentsInChildren<T>();
                Debug.Assert(components.Length <= 1, "Found too many components of type '" +
                    typeof(T).Name + "' in object '" + comp.name + "'!");
                component = components[0];
                component.Equals(null);
            }
            catch (Exception x)
            {
                Debug.Error("Could not find Component<" + typeof(T) + "> in object '" +
                    (comp != null ? comp.name : "NULL") + "'!\n" +
                    x.GetType() + " -> " + x.Message);
            }
            return component;
        }

        /// <summary>
        /// Extension method that writes the active flag on root and then on each descendant,
        /// depth-first, so every node in the tree ends with the same flag and not only the root.
        /// </summary>
        public static void SetTreeActive(this GameObject root, bool active)
        {
            // As noob Unity devs, we may be tempted to just use setActiveRecursive... don't
            //  do this: it does not appear to be reliable (in our case, preventing our menu input
            //  from being collected properly sometimes...)
            root.active = active;
            // Enumerating a Transform yields its direct children; the recursive call covers deeper
            // levels, so recursion depth equals the tree depth.
            foreach(Transform child in root.transform)
            {
                GameObjUtil.SetTreeActive(child.gameObject, active);
            }
        }

        public static void SetTreeLayer(GameObject root, int layer)
        {
            // Layers are per object and are not inherited by children, so root and every
            // descendant are set one by one, depth-first.
            root.layer = layer;
            foreach(Transform child in root.transform)
            {
                GameObjUtil.SetTreeLayer(child.gameObject, layer);
            }
        }
        /// <summary>
        /// Recursively search all children in the tree. If a GameObject matches the predicate, set that
        /// GameObject's property
        /// </summary>
        /// <param name="match">Is this GameObject the one we're looking for?</param>
        /// <param name="setProperty">Invoked on matching GameObjects</param>
        public static void SetTreeProperties(GameObject root, Predicate<GameObject> match, Action<GameObject> setProperty)
        {
            // Visits root before its children and keeps descending after a match, so nested
            // matches are all handled and the predicate sees every node exactly once.
            if (match(root))
            {
                setProperty(root);
            }

            foreach (Transform child in root.transform)
            {
                GameObjUtil.SetTreeProperties(child.gameObject, match, setProperty);
            }
        }

        public static void SetComponentsEnabled<T>(GameObject root, bool enabled) where T : Component
        {
            // The parameterless GetComponentsInChildren includes root itself and skips components
            // on inactive GameObjects, so parts of the tree that are switched off keep their
            // current enabled state.
            T[] components = root.GetComponentsInChildren<T>();
            foreach (T component in components)
            {
                // Behaviour and Renderer each declare their own enabled property, so the cast
                // picks the right one; a component of any other type is left unchanged.
                if (component is Behaviour)
                {
                    (component as Behaviour).enabled = enabled;
                }
                else if (component is Renderer)
                {
                    (component as Renderer).enabled = enabled;
                }
            }
        }
        
        public static GameObject FindChild(GameObject root, string childName)
        {
            GameObject child = null;
            // A null root and a null or empty name are rejected with a logged error and a null
            // result, before any transform is touched.
            if (root == null)
            {
                Debug.Error("Null root GameObject!");
                return child;
            }
            
            if (string.IsNullOrEmpty(childName))
            {
                Debug.Error("Invalid child name: " + (childName == null ? "Null" : "Empty") + "!");
                return child;
            }

            Transform childTransform = root.transform.FindChild(childName);
            Debug.Assert(childTransform != null, () => string.Format(
                "Failed to find child '{0}' in GameObject '{1}'!", childName, root));
            // The assertion reports a miss; this check keeps a miss returning null instead of
            // reading gameObject from a null transform.
            if (childTransform != null)
            {
                child = childTransform.gameObject;
            }

            return child;
        }

        public static T[] FindComponentsInTree<T>(GameObject root) where T : Component
        {
            // Collects root's own components first, then each child's subtree in sibling order, so
            // the result is in depth-first pre-order; no matches give an empty array, never null.
            List<T> components = new List<T>();
            components.AddRange(root.GetComponents<T>());
            for (int childIndex = 0; childIndex < root.transform.childCount; childIndex++)
            {
                components.AddRange(FindComponentsInTree<T>(root.transform.GetChild(childIndex).gameObject));
            }
            return components.ToArray();
        }

        public static T[] FindComponentsInTree<T>(Component component) where T : Component
        {
            // Starts the walk at the component's own GameObject, so other components on that same
            // object are included.
            return FindComponentsInTree<T>(component.gameObject);
        }

        public static Transform[] FindChildrenInTree(GameObject root, string childName)
        {
            List<Transform> childrenFound = new List<Transform>();
            // The exact and the case-insensitive tests both add the node, so matching is in effect
            // case-insensitive: childName "Hand" finds "Hand", "hand" and "HAND". Root itself is a
            // candidate, and results come in depth-first pre-order.
            if (root.name.Equals(childName))
            {
                childrenFound.Add(root.transform);
            }
            else if (root.name.Equals(childName, StringComparison.OrdinalIgnoreCase))
            {
                childrenFound.Add(root.transform);
            }
            foreach (Transform child in root.transform)
            {
                childrenFound.AddRange(FindChildrenInTree(child.gameObject, childName));
            }

            return childrenFound.ToArray();
        }

        public static Transform[] FindChildrenInTree(GameObject root, string[] possibleChildNames)
        {
            List<Transform> childrenFound = new List<Transform>();
            // Runs a full tree search per name and concatenates the results in the order of
            // possibleChildNames; a node matching more than one entry, such as "Arm" and "arm",
            // appears once per matching entry.
            foreach(string childName in possibleChildNames)
            {
                childrenFound.AddRange(FindChildrenInTree(root, childName));
            }

            return childrenFound.ToArray();
        }

        public static Transform[] FindChildrenInTree(GameObject root, Predicate<string> matchName)
        {
            List<Transform> childrenFound = new List<Transform>();
            // The predicate receives every node's name, root included, and results come in
            // depth-first pre-order.
            if (matchName(root.name))
            {
                childrenFound.Add(root.transform);
            }
            
            foreach (Transform child in root.transform)
            {
                childrenFound.AddRange(FindChildrenInTree(child.gameObject, matchName));
            }
            
            return childrenFound.ToArray();
        }

        /// <summary>
        /// Determines whether testGameObj is a descendent of root
        /// </summary>
        public static bool IsDescendentOf(GameObject testGameObj, GameObject root)
        {
            // Both arguments must be non-null, since their transforms are read without a check.
            return IsDescendentOf(testGameObj.transform, root.transform);
        }

        public static bool IsDescendentOf(this Transform testTransform, Transform root)
        {
            bool isDesc = false;
            if (testTransform != null)
            {
                // Each step moves testTransform one level up and records whether the parent just
                // passed was root. Tracing child → A → root: the first step compares A with root
                // (false), the second compares root (true) and the loop stops. A node is not its
                // own descendant, and a null root never matches because the loop ends once parent
                // is null.
                for (; !isDesc && testTransform.parent != null; isDesc = testTransform.parent == root, testTransform = testTransform.parent)
                    ;
            }
            return isDesc;
        }

        /// <summary>
        /// Order matters: the combined suffix comes first so "Door(Clone) (Instance)" becomes
        /// "Door" in one step; with only the single suffixes, "(Clone)" would be tested before
        /// removing "(Instance)" exposed it, leaving "Door(Clone)".
        /// </summary>
        private static readonly string[] removeSuffixes = new string[]
        {
            "(Clone) (Instance)", "(Clone)", "(Instance)"
        };
        public static void CleanName(this GameObject go)
        {
            // Extension form that writes the cleaned name back onto the GameObject.
            go.name = CleanName(go.name);
        }

        public static string CleanName(string name)
        {
            foreach(string suffix in removeSuffixes)
            {
                // Each suffix is removed at most once, in array order, so "Door(Clone)(Clone)"
                // becomes "Door(Clone)"; TrimEnd drops the space before a suffix, so "Mat
                // (Instance)" becomes "Mat". A null name throws here.
                if(name.EndsWith(suffix))
                {
                    int index = name.LastIndexOf(suffix);
                    name = name.Substring(0, index).TrimEnd();
                }
            }
            return name;
        }

        /// <summary>
        /// Captures the active state of a transform tree so it can be deactivated as a whole and
        /// later restored. Only nodes whose state differs from their parent's, or that have such
        /// descendants or are ignored, get their own snapshot; any other child is treated as
        /// sharing its parent's recorded state. Expected order: Create, optional Track calls, then
        /// Deactivate followed by Restore.
        /// </summary>
        public abstract class TreeSnapshot
        {
            public abstract bool IsUniform { get; }
            public abstract bool MatchesActive(bool wasActive);

            /// <summary>
            /// Brings a node that was ignored at creation back under tracking; returns true when
            /// that node was found as an ignored node in this snapshot's tree.
            /// </summary>
            public abstract bool Track(Transform ignored);
            public bool Track(GameObject ignored)
            {
                // Null arguments are reported as not tracked rather than throwing.
                return ignored != null ? Track(ignored.transform) : false;
            }
            public bool Track(Component ignored)
            {
                return ignored != null ? Track(ignored.transform) : false;
            }

            public override string ToString()
            {
                // Prints the node name and the snapshot kind, for example "Door(Tracked)".
                return string.Format("{0}({1})", node.name, GetType().Name);
            }

            /// <summary>
            /// Snapshot of a node whose own state is recorded; specifiedChildren holds only
            /// children that need their own handling, and a child missing from it is treated as
            /// having had this node's state.
            /// </summary>
            private class Tracked : TreeSnapshot
            {
                private readonly bool wasActive;
                private readonly List<TreeSnapshot> specifiedChildren;

                public Tracked(Transform node, IEnumerable<TreeSnapshot> specifiedChildren) : base(node)
                {
                    if (this.node != null)
                    {
                        wasActive = this.node.gameObject.active;
                    }
                    this.specifiedChildren = new List<TreeSnapshot>(specifiedChildren);
                }

                public override bool IsUniform
                {
                    get
                    {
                        // Uniform means the whole subtree had this node's state, so setting this
                        // node alone is enough to deactivate and restore it.
                        return specifiedChildren.Count <= 0;
                    }
                }
                public override bool MatchesActive(bool wasActive)
                {
                    // A uniform child whose state equals the given parent state is redundant,
                    // since an unlisted child is already treated as matching its parent; Track
                    // uses this to prune children.
                    return IsUniform && this.wasActive == wasActive;
                }

                public override bool Track(Transform ignored)
                {
                    bool tracked = false;
                    if (node != null)
                    {
                        // First looks for a direct Ignored child for this transform. An Ignored
                        // node always makes its parent and every ancestor Tracked, so following
                        // specifiedChildren downward always reaches it.
                        TreeSnapshot ignoreChild = specifiedChildren.SingleOrDefault(
                            vc => vc is Ignored && vc.node == ignored);
                        if (ignoreChild != null)
                        {
                            tracked = true;
                            specifiedChildren.Remove(ignoreChild);
                            // Re-snapshots the node with no ignore list and this node's state as
                            // the parent state; a null result means the whole subtree matched this
                            // node, so it simply becomes an unlisted child.
                            TreeSnapshot trackChild = CreateSnapshot(ignored, null, wasActive);
                            if (trackChild != null)
                            {
                                specifiedChildren.Add(trackChild);
                            }
                        }
                        else
                        {
                            TreeSnapshot trackDeeper = null;
                            // Otherwise asks each non-Ignored child to track it further down,
                            // stopping at the first that succeeds.
                            foreach (TreeSnapshot child in specifiedChildren)
                            {
                                if (!(child is Ignored) && child.Track(ignored))
                                {
                                    trackDeeper = child;
                                    break;
                                }
                            }
                            if (trackDeeper != null)
                            {
                                tracked = true;
                                // If that child is now uniform with the same state as this node,
                                // it is dropped, keeping the list minimal: a child listed only
                                // because an ignored grandchild differed collapses once that
                                // grandchild is tracked and matches.
                                if (trackDeeper.MatchesActive(wasActive))
                                {
                                    specifiedChildren.Remove(trackDeeper);
                                }
                            }
                        }
                    }
                    return tracked;
                }


                public override void Deactivate()
                {
                    if (node != null)
                    {
                        // Switching off only this node hides the whole subtree while leaving the
                        // descendants' own flags as recorded, which Restore relies on.
                        if (IsUniform)
                        {
                            node.gameObject.SetActive(false);
                        }
                        else
                        {
                            // Non-uniform: switches this node off, then visits each child: listed
                            // children apply their own snapshot, Ignored ones do nothing, and
                            // unlisted children are switched off directly.
                            node.gameObject.active = false;
                            foreach (Transform child in node)
                            {
                                TreeSnapshot vc = specifiedChildren.SingleOrDefault(
                                    snapshot => snapshot.node == child);
                                if (vc != null)
                                {
                                    vc.Deactivate();
                                }
                                else
                                {
                                    child.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
                public override void Restore()
                {
                    if (node != null)
                    {
                        if (IsUniform)
                        {
                            // Restores only this node's flag, since Deactivate left the
                            // descendants' flags untouched.
                            node.gameObject.SetActive(wasActive);
                        }
                        else
                        {
                            node.gameObject.active = wasActive;
                            foreach (Transform child in node)
                            {
                                TreeSnapshot vc = specifiedChildren.SingleOrDefault(
                                    snapshot => snapshot.node == child);
                                if (vc != null)
                                {
                                    vc.Restore();
                                }
                                else
                                {
                                    // An unlisted child had this node's state when captured, so it
                                    // gets wasActive back.
                                    child.gameObject.SetActive(wasActive);
                                }
                            }
                        }
                    }
                }

                public override bool RequireUpdate
                {
                    get
                    {
                        // False only for an inactive node with no listed children, where
                        // Deactivate and Restore leave the tree as it was.
                        return wasActive || specifiedChildren.Count > 0;
                    }
                }

                public override string ToString()
                {
                    // Example: "Door(Tracked) [active=True, 2 of 5 children vary]", or
                    // "[active=False, leaf node]" for a childless node.
                    return base.ToString() + string.Format(" [active={0}, {1}]", wasActive,
                        specifiedChildren.Count > 0 ? string.Format("{0} of {1} children vary",
                            specifiedChildren.Count, node.childCount) : node.childCount > 0 ?
                            node.childCount + " children" : "leaf node");
                }
            }

            /// <summary>
            /// Marker for a node excluded from capture: it and its subtree are never changed by
            /// Deactivate or Restore, and it is never uniform, so its parent never prunes it.
            /// </summary>
            private class Ignored : TreeSnapshot
            {
                public Ignored(Transform node) : base(node) {}
                public override bool IsUniform
                {
                    get
                    {
                        return false;
                    }
                }
                public override bool MatchesActive(bool wasActive)
                {
                    return false;
                }
                public override bool Track(Transform ignored)
                {
                    // Parents look for Ignored children themselves and skip them when searching
                    // deeper, so reaching this only logs a warning and reports not tracked.
                    Debug.Warning(() => "Should never ask an Ignored node to be Tracked: its parent should handle this!");
                    return false;
                }
                public override void Deactivate()
                {
                    // Intentionally left blank -- nothing to do!
                }
                public override void Restore()
                {
                    // Intentionally left blank -- nothing to do!
                }

                public override bool RequireUpdate
                {
                    get
                    {
                        return false;
                    }
                }
            }

            private readonly Transform node;

            private TreeSnapshot(Transform node)
            {
                if (node != null)
                {
                    this.node = node;
                }
            }

            public static TreeSnapshot Create(Component root)
            {
                return Create(root != null ? root.transform : null, null);
            }
            public static TreeSnapshot Create(GameObject root)
            {
                return Create(root != null ? root.transform : null, null);
            }
            public static TreeSnapshot Create(Transform root)
            {
                return Create(root, null);
            }
            public static TreeSnapshot Create(Component root, IEnumerable<Transform> ignoreNodes)
            {
                return Create(root != null ? root.transform : null, ignoreNodes);
            }
            public static TreeSnapshot Create(GameObject root, IEnumerable<Transform> ignoreNodes)
            {
                return Create(root != null ? root.transform : null, ignoreNodes);
            }

            public static TreeSnapshot Create(Transform root, IEnumerable<Transform> ignoreNodes)
            {
                // A null root yields null instead of a snapshot.
                return root != null ? CreateSnapshot(root, ignoreNodes, null) : null;
            }
            private static TreeSnapshot CreateSnapshot(Transform node, IEnumerable<Transform> ignoreNodes, bool? parentActive)
            {
                // Ignored nodes are matched by reference against the given transforms, and nothing
                // below them is visited.
                if (ignoreNodes != null && ignoreNodes.Contains(node))
                {
                    return new Ignored(node);
                }
                List<TreeSnapshot> variedChildren = new List<TreeSnapshot>();
                
                foreach (Transform child in node)
                {
                    // Children are compared against this node's state, not the root's, so each
                    // level records differences from its own parent.
                    var vc = CreateSnapshot(child, ignoreNodes, node.gameObject.active);
                    if (vc != null)
                    {
                        variedChildren.Add(vc);
                    }
                }
                // Example: an inactive child under an active parent gets its own snapshot, while
                // an active leaf under an active parent returns null and stays unlisted. The root
                // always gets a snapshot because parentActive has no value there.
                if (variedChildren.Count > 0 || !parentActive.HasValue || parentActive.Value != node.gameObject.active)
                {
                    return new Tracked(node, variedChildren);
                }
                else
                {
                    return null;
                }
            }
            public abstract void Deactivate();

            public abstract void Restore();

            public abstract bool RequireUpdate { get; }

        }

        /// <summary>
        /// Shorthand for the case where the component searched for in the tree is itself the
        /// monitored component.
        /// </summary>
        public class TreeComponentMonitor<Monitored> : TreeComponentMonitor<Monitored, Monitored>
            where Monitored : Component
        {
            public TreeComponentMonitor(Component component) : base(component) { }
            public TreeComponentMonitor(GameObject root) : base(root) { }
        }

        /// <summary>
        /// Tracks a Monitored component reached through the first enabled Key in a tree: the result
        /// is cached, re-validated on every Get or implicit conversion, and searched for again once
        /// it is destroyed, its GameObject is inactive or it is disabled.
        /// </summary>
        public class TreeComponentMonitor<Monitored, Key> 
            where Monitored : Component
            where Key : Component
        {
            private readonly GameObject root;
            private readonly PropertyInfo enabledProperty;
            private readonly bool required;
            private Monitored monitored;

            public TreeComponentMonitor(Component component) : this(component, true) { }
            public TreeComponentMonitor(Component component, bool required) : this(
                component != null ? component.gameObject : null, required) { }
            public TreeComponentMonitor(GameObject root) : this(root, true) { }
            public TreeComponentMonitor(GameObject root, bool required)
            {
                this.root = root;
                // Reflection looks for a public bool "enabled" property, as Behaviour has; for
                // types without one this is null and only existence and activity are checked.
                this.enabledProperty = typeof(Monitored).GetProperty("enabled", typeof(bool));
                this.required = required;
            }

            public Monitored Get()
            {
                return FindMonitored();
            }

            private Monitored FindMonitored()
            {
                // Unity's == treats a destroyed component as null, so destruction also forces a
                // new search here.
                if(monitored == null || !monitored.gameObject.active || (enabledProperty != null &&
                    !(bool)enabledProperty.GetValue(monitored, null)))
                {
                    monitored = null;
                    Key key = GetUniqueEnabledKey();
                    if (key != null)
                    {
                        // When both type parameters are the same type, the key found is the
                        // monitored component itself.
                        if (typeof(Monitored) == typeof(Key))
                        {
                            monitored = key as Monitored;
                        }
                        else
                        {
                            // Reading the component can add a Monitored to the key's object when
                            // none is there yet; a disabled one there gives null.
                            monitored = key.GetComponent<Monitored>();
                            if (monitored == null)
                            {
                                // With no Monitored on the key's object yet, one is added there,
                                // so a read can create a component as a side effect.
                                monitored = key.gameObject.AddComponent<Monitored>();
                            }
                            else if (enabledProperty != null && !(bool)enabledProperty.GetValue(monitored, null))
                            {
                                monitored = null;
                            }
                        }
                    }
                }
                return monitored;
            }

            private Key GetUniqueEnabledKey()
            {
                Key key = null;
                if (root != null)
                {
                    PropertyInfo keyEnabled = typeof(Key).GetProperty("enabled", typeof(bool));
                    // Searches root and its children in GetComponentsInChildren order, which skips
                    // inactive GameObjects, and keeps keys whose enabled property is true; keys
                    // without such a property all pass.
                    IEnumerable<Key> enabledKeys = 
                        from findKey in root.GetComponentsInChildren<Key>()
                        where keyEnabled == null || (bool)keyEnabled.GetValue(findKey, null) == true
                        select findKey;
                    // The first enabled key wins; null when root is null or no key is enabled.
                    key = enabledKeys.FirstOrDefault();
                }
                return key;
            }

            public static implicit operator Monitored(TreeComponentMonitor<Monitored, Key> watcher)
            {
                // Lets a monitor stand where a Monitored is expected; each conversion re-runs the
                // validation and may search or add a component.
                return watcher.FindMonitored();
            }
        }

    }
}
