/*
 * Tests pairs of circle and line colliders for overlap and reports a push direction and depth.
 * CheckCollision dispatches on the two collider types and returns null for an inactive collider or
 * an unhandled pair. The line-line test returns null when the segments are separated, while the
 * circle tests return a response whose ValidCollision is false, so callers must check both null
 * and ValidCollision.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lumberjack
{
    public class CollisionResponse
    {
        public bool ValidCollision;
        public float Magnitude;
        public Vector2 Direction;
        public int ColliderIDA;
        public int ColliderIDB;
        public CollisionGroup GroupIDA, GroupIDB;

        /// <summary>
        /// The defaults mean no collision: IDs of -1 and both groups ALL. Reset restores the same
        /// values.
        /// </summary>
        public CollisionResponse()
        {
            ValidCollision = false;
            Magnitude = 0;
            Direction = Vector2.Zero;
            ColliderIDA = -1;
            ColliderIDB = -1;
            GroupIDA = CollisionGroup.ALL;
            GroupIDB = CollisionGroup.ALL;
        }

        public void Reset()
        {
            ValidCollision = false;
            Magnitude = 0;
            Direction = Vector2.Zero;
            ColliderIDA = -1;
            ColliderIDB = ColliderIDA;
            GroupIDA = CollisionGroup.ALL;
            GroupIDB = GroupIDA;
        }
    }

    public class Collision
    {
        
        public static CollisionResponse CheckCollision(Collider c1, Collider c2)
        {
            // Either collider being inactive ends the test before any type is examined.
            if (c1.Active == false || c2.Active == false)
                return null;

            CollisionResponse response = null;

            switch (c1.Type)
            {
                case ColliderType.CIRCLE:
                    switch (c2.Type)
                    {
                        case ColliderType.CIRCLE:
                            response = CheckCircleCircle(ref c1, ref c2);
                            break;
                        case ColliderType.LINE:
                            // The circle came first in this call, but the line-circle result names
                            // the line as collider A and the circle as B.
                            response = CheckLineCircle((LineCollider)c2, (CircleCollider)c1);
                            break;
                            
                    }
                    break;

                case ColliderType.LINE:
                    switch (c2.Type)
                    {
                        case ColliderType.CIRCLE:
                            response = CheckLineCircle((LineCollider)c1, (CircleCollider)c2);
                            break;
                        case ColliderType.LINE:
                            response = CheckLineLine((LineCollider)c1, (LineCollider)c2);
                            break;
                            

                    }
                    break;

                
                case ColliderType.NULL:
                default:
                    break;
            }

            if (response != null)
            {
                if (response.Direction.X == float.NaN || response.Direction.Y == float.NaN)
                    response.ValidCollision = false;
            }

            return response;


        }
        /// <summary>
        /// Separating-axis test on the two segment normals. A zero-length segment yields an empty
        /// response and a gap on either axis yields null. Otherwise the shallower of the two
        /// penetrations sets Direction and Magnitude.
        /// </summary>
        private static CollisionResponse CheckLineLine(LineCollider c1, LineCollider c2)
        {
            CollisionResponse response = new CollisionResponse();

            if (c1.V1 == c1.V2 || c2.V1 == c2.V2)
                return (response);

            float minA = float.MaxValue;
            float minB = float.MaxValue;
            float maxA = float.MinValue;
            float maxB = float.MinValue;


            float smallestOverlap = float.MaxValue;
            Vector2 smallestAxis = Vector2.Zero;

            // checking each segments normals for all for axises
            for (int i = 0; i < 2; ++i)
            {
                Vector2 axis = Vector2.Zero;
                minA = float.MaxValue;
                minB = float.MaxValue;
                maxA = float.MinValue;
                maxB = float.MinValue;
                // Each axis is the segment's perpendicular: V1 (0,0) and V2 (4,0) give (0,4),
                // which normalizes to (0,1).
                if (i == 0)
                {
                    // build axes using the vectors of the segments
                    axis = new Vector2(-(c1.V2.Y - c1.V1.Y), c1.V2.X - c1.V1.X);
                }
                else
                {
                    axis = new Vector2(-(c2.V2.Y - c2.V1.Y), c2.V2.X - c2.V1.X);
                }

                axis.Normalize();

                // get the project min and max of collider 1 on the segment axis
                for (int j = 0; j < ((i == 0) ? 1 : 2); ++j)
                {
                    // On c1's own normal (axis 0) both of its endpoints project to the same value,
                    // so the loop takes V1 alone; the c2 loop below does the same on axis 1.
                    Vector2 vertex = Vector2.Zero;
                    switch (j)
                    {
                        case 0:
                            vertex = c1.V1;
                            break;
                        case 1:
                            vertex = c1.V2;
                            break;
                    }
                    maxA = Math.Max(Vector2.Dot(vertex, axis), maxA);
                    minA = Math.Min(Vector2.Dot(vertex, axis), minA);
                }
                // get the projected min and max of collider2 on the segment axis
                for (int j = 0; j < ((i == 1) ? 1 : 2); ++j)
                {
                    Vector2 vertex = Vector2.Zero;
                    switch (j)
                    {
                        case 0:
                            vertex = c2.V1;
                            break;
                        case 1:
                            vertex = c2.V2;
                            break;
                    }
                    maxB = Math.Max(Vector2.Dot(vertex, axis), maxB);
                    minB = Math.Min(Vector2.Dot(vertex, axis), minB);
                }
                // getting the distance between the projections
                if (minA < minB)
                {
                    // update smallest overlap based on each edges
                    if (i == 0)
                    {
                        // With A on [0,5] and B on [3,8], minB - maxA is -2: a penetration of 2
                        // stored as a negative gap. The first axis always seeds the result.
                        smallestOverlap = minB - maxA;
                        smallestAxis.X = axis.X;
                        smallestAxis.Y = axis.Y;
                    }
                    // if there is a gap between projections, there is no collision and we can return
                    if (minB - maxA > 0)
                        return null;
                    else
                        if (minB - maxA > smallestOverlap)
                        {
                            // check if the overlap is smaller than the smallestOverlap
                            smallestOverlap = minB - maxA;
                            // The second axis replaces the first only when its negative overlap is
                            // nearer zero, which keeps the shallower penetration.
                            smallestAxis.X = axis.X;
                            smallestAxis.Y = axis.Y;
                        }
                }
                else
                {
                    // update smallest overlap based on each edges
                    if (i == 0)
                    {
                        // Here B's projection starts first, so the axis is negated to keep
                        // Direction pointing from A's side toward B's.
                        smallestOverlap = minA - maxB;
                        smallestAxis.X = -axis.X;
                        smallestAxis.Y = -axis.Y;
                    }
                    // if there is a gap between projections, there is no collision and we can return
                    if (minA - maxB > 0)
                        return null;
                    else
                        if (minA - maxB > smallestOverlap)
                        {
                            // check if the overlap is smaller than the smallestOverlap
                            smallestOverlap = minA - maxB;
                            smallestAxis.X = -axis.X;
                            smallestAxis.Y = -axis.Y;
                        }
                }

            }

            response.ValidCollision = true;
            response.Direction = smallestAxis;
            // The stored overlap is negative, so negating it gives the penetration depth as a
            // positive number.
            response.Magnitude = -smallestOverlap;
            response.ColliderIDA = c1.ColliderID;
            response.ColliderIDB = c2.ColliderID;
            response.GroupIDA = c1.GroupID;
            response.GroupIDB = c2.GroupID;
            return response;
        }


        /// <summary>
        /// One shared response is reused by every circle-circle check; the returned object is
        /// overwritten by the next call, so copy any values that must outlast it.
        /// </summary>
        static CollisionResponse circleCircleResponse = new CollisionResponse();
        private static CollisionResponse CheckCircleCircle(ref Collider c1, ref Collider c2)
        {
            circleCircleResponse.Reset();
            float distance = Vector2.Distance(((CircleCollider)c1).Center, ((CircleCollider)c2).Center);
            float radiiSum = ((CircleCollider)c1).Radius + ((CircleCollider)c2).Radius;
            // Circles that only touch (distance equal to the sum of the radii) are not a hit.
            // Centres (0,0) and (3,0) with radii 2 and 2 give depth 1 and Direction (1,0), from c1
            // toward c2.
            if (distance < radiiSum)
            {
                Vector2 direction = ((CircleCollider)c2).Center - ((CircleCollider)c1).Center;

                circleCircleResponse.ValidCollision = true;
                circleCircleResponse.Magnitude = radiiSum - distance;
                circleCircleResponse.Direction = direction;
                circleCircleResponse.ColliderIDA = c1.ColliderID;
                circleCircleResponse.ColliderIDB = c2.ColliderID;
                circleCircleResponse.GroupIDA = c1.GroupID;
                circleCircleResponse.GroupIDB = c2.GroupID;

                // Coincident centres cannot be normalized, so Direction stays zero while
                // ValidCollision remains true.
                if (direction.X != 0 || direction.Y != 0)
                {
                    circleCircleResponse.Direction.Normalize();
                }
                else
                {
                    circleCircleResponse.ValidCollision = true;
                }
            }

            return circleCircleResponse;
        }

        private static CollisionResponse CheckLineCircle(LineCollider c1, CircleCollider c2)
        {
            CollisionResponse response = new CollisionResponse();

            // Direction ends up pointing from the circle centre to the nearest point of the
            // segment, and Magnitude is the radius minus that distance.
            Vector2 closestPoint = ClosestPointOnLineSegment(c2.Center, c1.V1, c1.V2);
            closestPoint -= c2.Center;
            float lengthSquared = Vector2.Dot(closestPoint, closestPoint);

            // Squared lengths avoid a square root in the test; equality counts as a hit here,
            // unlike in the circle-circle test.
            if (lengthSquared <= c2.Radius * c2.Radius)
            {
                response.ValidCollision = true;
                response.Magnitude = c2.Radius - closestPoint.Length();
                response.Direction = closestPoint;

                if (closestPoint.X != 0 || closestPoint.Y != 0)
                {
                    response.Direction.Normalize();
                }
                else
                {
                    // A centre lying exactly on the segment gives no direction to push along, so
                    // that hit is reported as not valid.
                    response.ValidCollision = false;
                }
                response.ColliderIDA = c1.ColliderID;
                response.ColliderIDB = c2.ColliderID;
                response.GroupIDA = c1.GroupID;
                response.GroupIDB = c2.GroupID;
            }
            return response;
        }

        /// <summary>
        /// Projects x onto the line through a and b and clamps the parameter to [0,1] to stay on
        /// the segment: a (0,0), b (10,0) and x (15,3) give 1.5, clamped to 1, returning (10,0).
        /// </summary>
        private static Vector2 ClosestPointOnLineSegment(Vector2 x, Vector2 a, Vector2 b)
        {
            Vector2 distVec = b - a;
            Vector2 pointVec = x - a;
            float dot = Vector2.Dot(pointVec, distVec);
            float closestPointScalar = dot / Vector2.Dot(distVec, distVec);
            if (closestPointScalar > 1)
                closestPointScalar = 1;
            else if (closestPointScalar < 0)
                closestPointScalar = 0;

            return a + distVec * closestPointScalar;
        }
    }
}
