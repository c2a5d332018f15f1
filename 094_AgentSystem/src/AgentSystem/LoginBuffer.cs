/*
 * Pairs a new connection's id with its address while it waits to log in.
 */
using UnityEngine;

namespace AgentSystem
{
    public class LoginBuffer
    {
        public int id;
        public string address;

        public LoginBuffer(int _id, string _address)
        {
            this.id = _id;
            this.address = _address;
        }
    }
}
