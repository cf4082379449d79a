"""Stand-in for the Python calculation adapter that the IBR adapter launches, an outside program not rebuilt here.

Run as: main.py <host server> <host publisher port> <python publisher port>. It subscribes to the host adapter's
publisher, prints the settings it received, only then opens its own publisher, and publishes back each measurement
it receives, unchanged. No analysis. Lines are as the stand-ins in stubs/sttp send them.
"""
import socket
import sys
import threading
import time
import xml.etree.ElementTree as ElementTree


def main(server, host_port, own_port):
    while True:
        try:
            host = socket.create_connection((server, host_port))
            break
        except OSError:
            time.sleep(0.25)

    reader = host.makefile("r", encoding="utf-8", newline="\n")

    for setting in ElementTree.fromstring(reader.readline()):
        print(f"{setting.findtext('Name')} = {setting.findtext('Value')}", flush=True)

    subscribers = []
    lock = threading.Lock()
    listener = socket.create_server(("localhost", own_port))

    def accept():
        while True:
            subscriber, address = listener.accept()
            with lock:
                subscriber.sendall(b"<NewDataSet />\n")
                subscribers.append(subscriber)
            print(f"subscriber {address} connected", flush=True)

    threading.Thread(target=accept, daemon=True).start()

    for line in reader:
        with lock:
            for subscriber in list(subscribers):
                try:
                    subscriber.sendall(line.encode())
                except OSError:
                    subscribers.remove(subscriber)


if __name__ == "__main__":
    main(sys.argv[1], int(sys.argv[2]), int(sys.argv[3]))
