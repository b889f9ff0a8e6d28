-- Host for ADA's runs and tests: Debian's prosody, the real XMPP server. start-host.sh puts the
-- data folder in place of @DATA@.
data_path = "@DATA@"
log = { info = "@DATA@/prosody.log" }
modules_enabled = { "roster", "saslauth", "disco", "vcard_legacy", "groups" }
run_as_root = true
modules_disabled = { "s2s" }
interfaces = { "127.0.0.1" }
c2s_ports = { 5222 }
component_interfaces = { "127.0.0.1" }
component_ports = { 5347 }
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
authentication = "internal_hashed"
groups_file = "@DATA@/groups.txt"

VirtualHost "localhost"

Component "ada.localhost"
    component_secret = "ada-secret"
