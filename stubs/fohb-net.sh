#!/bin/bash
# STAND-IN for the phone on the unit's Wi-Fi (no phone or Wi-Fi here). Makes the network namespace
# "fohb": a veth adapter "fohbwifi" (an entry of the setting conf_KnownNetwork_SSIDs-UDP) with
# 192.168.77.2/24 and a default gateway 192.168.77.1, held on lo inside the namespace, where the
# unit stand-in listens. Nothing leaves the namespace. Needs root. Run LOCAL things with
#   ip netns exec fohb <command>
set -e
NS=fohb
if ! ip netns list | grep -qw "$NS"; then
    ip netns add "$NS"
    ip -n "$NS" link add fohbwifi type veth peer name fohbpeer
    ip -n "$NS" link set lo up
    ip -n "$NS" addr add 192.168.77.2/24 dev fohbwifi
    ip -n "$NS" link set fohbwifi up
    ip -n "$NS" link set fohbpeer up
    ip -n "$NS" route add default via 192.168.77.1 dev fohbwifi
    ip -n "$NS" addr add 192.168.77.1/32 dev lo
fi
echo "network namespace $NS ready (fohbwifi 192.168.77.2, gateway and unit 192.168.77.1)"
